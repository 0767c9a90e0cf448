/*
 * Plays the Dungeon and Final scenes the way a player would, through host commands for keys,
 * pointer, clicks and waits, and checks how the world answers. It covers weapon choice, moving and
 * turning, the skill chest, the key chest and door, the lever and the heal shop. It also covers
 * saving on Esc, restoring on Continue, and the final camera timeline. Positions come from WalkZ
 * at 4 m/s: z = 4 reaches the skill chest, 10 the key chest and 16 the door. "seed 1" fixes the
 * random draws of the fight.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using Xunit;

public class WorldTests : GameTest
{
    [Fact]
    public void NewGameGivesTheChosenWeaponAndControl()
    {
        Menu();
        // Play only opens weapon selection inside Dungeon. There is no Enter button until a weapon
        // is chosen, and the controller stays off until Enter.
        Run("click Play", "wait 0.5");
        string s = Screen();
        Assert.Contains("Scene: Dungeon", s);
        Assert.Contains("WeaponAxe: button interactable=true", s);
        Assert.DoesNotContain("Enter:", s);
        Assert.False(ThirdPersonController.Instance.enabled);
        Run("click WeaponAxe");
        Assert.Contains("WeaponDescription: \"Топор: 120 HP", Screen());
        Assert.True(Find("AxeModel").activeSelf);
        Assert.False(Find("SwordModel").activeSelf);
        // Enter hands over the chosen weapon and starts HP at its maximum, 120 for the axe. It
        // also turns the controller on and hides the selection.
        Run("click Enter", "wait 0.5");
        Assert.Same(Assets.Axe, Player.weapon);
        Assert.Equal(120, Player.currentHP);
        Assert.True(ThirdPersonController.Instance.enabled);
        Assert.False(Find("WeaponSelect").activeSelf);
    }

    [Fact]
    public void KeysMouseAndTouchZonesMoveAndTurnThePlayer()
    {
        NewGame();
        Transform t = Player.transform;
        Run("hold w 1");
        // One second of W at 4 m/s moves exactly 4 m along z, with no sideways drift.
        Assert.Equal(4f, t.position.z, 2);
        Assert.Equal(0f, t.position.x, 2);
        // A pointer 100 px right of 960 turns the player to 10 degrees. Dragging LookZone 200 px
        // then adds 20 more, for 30.
        Run("mouse 1060 540");
        Assert.Equal(10f, t.eulerAngles.y, 1);
        Run("drag LookZone 200 0");
        Assert.Equal(30f, t.eulerAngles.y, 1);
        Vector3 from = t.position;
        Run("drag MoveZone 0 120");
        Vector3 moved = t.position - from;
        Assert.InRange(moved.magnitude, 0.8f, 1.3f);
        // At 30 degrees the move follows the new facing, so x/z = tan 30° ≈ 0.577. The distance
        // only has to land between 0.8 and 1.3 m.
        Assert.Equal((float)System.Math.Tan(System.Math.PI / 6), moved.x / moved.z, 2);   // along the turned facing
        Run("wait 0.5");
        Assert.Equal(from + moved, t.position);   // released: the move input is cleared
    }

    [Fact]
    public void SkillChestOffersAnotherSkillAndTakeEquipsIt()
    {
        NewGame();
        // At z = 4 the chest hint appears, and E followed by 1.5 s of waiting brings up ChestUI
        // with the controller off.
        WalkZ(4);
        Assert.Contains("SkillChestHintText: \"[E] Открыть\"", Screen());
        Run("key e", "wait 1.5");
        Assert.True(ChestUI.Instance.gameObject.activeSelf);
        Assert.False(ThirdPersonController.Instance.enabled);
        string first = Text("ChestSkillName");
        Assert.False(Find("NoMoreSkills").activeSelf);
        // Each AnotherSkill shows a skill not offered yet. After the third distinct one the offer
        // runs out, NoMoreSkills appears and the button is disabled.
        Run("click AnotherSkill", "wait 1");
        string second = Text("ChestSkillName");
        Assert.NotEqual(first, second);
        Assert.False(Find("NoMoreSkills").activeSelf);
        Run("click AnotherSkill", "wait 1");
        string last = Text("ChestSkillName");
        Assert.DoesNotContain(last, new[] { first, second });
        Assert.True(Find("NoMoreSkills").activeSelf);
        Assert.Contains("AnotherSkill: button interactable=false", Screen());
        // Take equips the skill on show as the loadout's only skill, closes the panel and gives
        // control back.
        Run("click Take", "wait 0.5");
        Assert.Equal(last, Player.skillLoadout.GetAll().Single().skillName);
        Assert.False(ChestUI.Instance.gameObject.activeSelf);
        Assert.True(ThirdPersonController.Instance.enabled);
        Run("key e", "wait 1");   // an opened chest stays shut
        Assert.False(ChestUI.Instance.gameObject.activeSelf);
    }

    [Fact]
    public void SkillChestWithFullLoadoutOrNothingNewGivesNothing()
    {
        Continue(new SaveData { selectedWeaponName = "Sword", posZ = 4f,
            equippedSkillNames = new[] { "PowerStrike", "Vampirism", "IronSkin", "HPBoost" } });
        // With four skills the slots are full. The chest still shows its one unowned skill, but
        // NoFreeSlots is up and Take is disabled, so the loadout stays at four.
        Run("key e", "wait 1.5");
        Assert.Equal("Шипы", Text("ChestSkillName"));   // the one skill of the chest not owned yet
        Assert.True(Find("NoFreeSlots").activeSelf);
        Assert.True(Find("NoMoreSkills").activeSelf);
        Assert.Contains("Take: button interactable=false", Screen());
        Assert.Equal(4, Player.skillLoadout.GetAll().Count);

        // When every skill the chest offers is already owned, E neither opens the panel nor takes
        // control from the player.
        Continue(new SaveData { selectedWeaponName = "Sword", posZ = 4f,
            equippedSkillNames = new[] { "PowerStrike", "Vampirism", "Thorns" } });
        Run("key e", "wait 1.5");
        Assert.False(ChestUI.Instance.gameObject.activeSelf);
        Assert.True(ThirdPersonController.Instance.enabled);
    }

    [Fact]
    public void DoorOpensOnlyWithTheKeyFromTheKeyChest()
    {
        NewGame();
        var door = Object.FindAnyObjectByType<DoorInteractable>();
        // Without the key the door shows its no-key hint and E leaves it shut. E at the key chest
        // takes the key with no wait; only then does the hint change and E swing the leaf to 90
        // degrees.
        WalkZ(16);
        Assert.Contains("DoorNoKeyHintText: \"Нужен ключ\"", Screen());
        Run("key e", "wait 0.6");
        Assert.False(door.IsOpen);
        WalkZ(10);
        Run("key e");
        Assert.True(KeyStorage.HasKey);
        WalkZ(16);
        string s = Screen();
        Assert.Contains("DoorHintText: \"[E] Открыть\"", s);
        Assert.DoesNotContain("Нужен ключ", s);
        Run("key e", "wait 0.6");
        Assert.True(door.IsOpen);
        Assert.Equal(90f, Find("DoorLeaf").transform.localEulerAngles.y, 1);
    }

    [Fact]
    public void LeverTurnsOnTheBridgeAndRemovesTheGate()
    {
        NewGame();
        GameObject bridge = Find("Bridge"), gate = Find("Gate");
        Assert.False(bridge.activeSelf);
        // The lever works by click and switches the bridge on and the gate off together.
        Run("click Lever");
        Assert.True(bridge.activeSelf);
        Assert.False(gate.activeSelf);
        // a lever that resets on death is reset by the new life even while its object is off
        GameObject lever = Find("LeverSwitch");
        // resetOnDeath is set on the lever's WorldObjectToggle before its object is switched off,
        // so ResetWorld has to reach the toggle while it is inactive.
        Make.Set(lever.GetComponent<WorldObjectToggle>(), "resetOnDeath", true);
        lever.SetActive(false);
        Object.FindAnyObjectByType<WorldResetter>().ResetWorld();
        Assert.False(bridge.activeSelf);
        Assert.True(gate.activeSelf);
    }

    [Fact]
    public void HealShopSellsMissingHpForCurrency()
    {
        // A sword has 100 max HP, so 96 saved HP leaves 4 missing. The amount starts at 1, which
        // is why Minus is disabled and the first cost is one HP's price.
        Continue(new SaveData { selectedWeaponName = "Sword", playerHP = 96, currency = 100 });
        var shop = Object.FindAnyObjectByType<HealShopUI>();
        Run("key r", "wait 0.3");
        string s = Screen();
        Assert.Contains("HealPanel: alpha=1", s);
        Assert.Contains("HealCurrency: \"Валюта: 100\"", s);
        Assert.Contains("HealCost: \"Стоимость: 10\"", s);
        Assert.Contains("HealMinus: button interactable=false", s);
        Run("click HealPlus", "click HealPlus", "click HealPlus", "click HealPlus");
        Assert.Equal("4", Text("HealAmount"));   // no more than the missing HP
        Assert.Contains("HealPlus: button interactable=false", Screen());
        Run("click HealMinus");
        // After Minus the amount is 3, costing 3 × CostPerHP. Confirming takes 30 of the 100,
        // leaving 96 + 3 = 99 HP and 70 currency, then the panel closes and control returns.
        Assert.Equal($"Стоимость: {3 * HealShopUI.CostPerHP}", Text("HealCost"));
        Run("click HealConfirm", "wait 0.3");
        Assert.Equal(99, Player.currentHP);
        Assert.Equal(70, CurrencyStorage.Instance.Amount.Value);
        Assert.False(shop.IsPanelOpen());
        Assert.True(ThirdPersonController.Instance.enabled);

        Run("click HealButton", "wait 0.3");
        Assert.True(shop.IsPanelOpen());
        Run("key escape", "wait 0.3");
        Assert.False(shop.IsPanelOpen());
        Assert.Equal("Dungeon", SceneManager.GetActiveScene().name);   // Esc closed the shop, it did not leave

        // Confirming at once buys the default single HP, which fills the last missing point. At
        // full HP the R key no longer opens the panel.
        Run("click HealButton", "wait 0.3", "click HealConfirm", "wait 0.3");
        Assert.Equal(100, Player.currentHP);
        Run("key r", "wait 0.3");
        Assert.False(shop.IsPanelOpen());   // full HP: nothing to sell
    }

    [Fact]
    public void EscSavesAndContinueRestoresTheWorld()
    {
        // The run takes the chest skill, the key, the door and the lever, fights the zone at z =
        // 21 with seed 1, and takes an upgrade, so nearly every kind of saved field holds a value.
        NewGame("WeaponAxe");
        WalkZ(4);
        Run("key e", "wait 1.5", "click Take", "wait 0.5");
        string skill = Player.skillLoadout.GetAll().Single().name;
        WalkZ(10);
        Run("key e");
        WalkZ(16);
        Run("key e", "wait 0.6", "click Lever", "seed 1");
        WalkZ(21);
        Fight();
        TakeFirstUpgrade();
        var t = WeaponUpgradeTracker.Instance;
        int[] bonuses = { t.BonusDamage, t.BonusDefence, t.BonusMaxHP, t.BonusMaxStamina, t.BonusStaminaRegen, t.BattlesWithoutBlue, t.BattlesWithoutGold };
        Object.FindAnyObjectByType<DragonBattleEntity>().currentHP = 150;   // as a lost dragon fight leaves it
        // The sidestep and the turn to 30 degrees give a position and rotation that a default
        // start would not reproduce.
        Run("hold d 0.5", "mouse 1260 540");
        Vector3 pos = Player.transform.position;
        int hp = Player.currentHP;
        // The fight cost HP, so the saved HP sits below the axe's 120 and differs from what a new
        // life would give.
        Assert.True(hp < 120);

        Run("key escape", "wait 0.1");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Host.Reset();   // a new start of the program: only the save file is left
        // KeyStorage.HasKey is cleared by hand, as the base constructor does, so the key can only
        // come back from the save.
        KeyStorage.HasKey = false;
        Menu();
        Run("click Continue", "wait 0.5");

        Assert.Equal("Dungeon", SceneManager.GetActiveScene().name);
        Assert.Equal(pos, Player.transform.position);
        Assert.Equal(30f, Player.transform.eulerAngles.y, 1);
        Assert.Same(Assets.Axe, Player.weapon);
        Assert.Equal(hp, Player.currentHP);
        // The new game began with 0 currency, so these 50 are what the won battle paid and the
        // save kept.
        Assert.Equal(50, CurrencyStorage.Instance.Amount.Value);
        t = WeaponUpgradeTracker.Instance;
        Assert.Equal(bonuses, new[] { t.BonusDamage, t.BonusDefence, t.BonusMaxHP, t.BonusMaxStamina, t.BonusStaminaRegen, t.BattlesWithoutBlue, t.BattlesWithoutGold });
        Assert.Equal(skill, Player.skillLoadout.GetAll().Single().name);
        // The beaten skeleton zone stays off while the dragon zone is still on, and the dragon
        // keeps the 150 HP set before saving.
        Assert.False(Find("BattleZoneSkeleton").activeSelf);
        Assert.True(Find("BattleZoneDragon").activeSelf);
        Assert.True(Object.FindAnyObjectByType<ChestInteractable>().IsOpened);
        Assert.True(KeyStorage.HasKey);
        Assert.True(Object.FindAnyObjectByType<ChestKeyInteractable>().IsCollected);
        Assert.True(Object.FindAnyObjectByType<DoorInteractable>().IsOpen);
        Assert.True(Find("Bridge").activeSelf);
        Assert.False(Find("Gate").activeSelf);
        Assert.Equal(150, Object.FindAnyObjectByType<DragonBattleEntity>().currentHP);
        Assert.True(ThirdPersonController.Instance.enabled);
        Run("mouse 660 540");   // facing +z again
        // WalkAround(31) passes the cleared zone and enters the next battle, which must start with
        // the saved HP rather than the full maximum.
        WalkAround(31);   // the first battle after the load starts with the saved HP
        Assert.True(BattleManager.Instance.IsBattleActive);
        Assert.Contains($"PlayerHP: slider {hp}/{Player.EffectiveMaxHP}", Screen());
    }

    [Fact]
    public void FinalTriggerLoadsFinalWhereTheTimelineMovesTheCamera()
    {
        NewGame();
        // WalkAround(40) goes past the battle zones to the final trigger, and 0.2 s more of W
        // crosses it.
        WalkAround(40f);
        Run("hold w 0.2");
        Assert.Equal("Final", SceneManager.GetActiveScene().name);
        var director = Object.FindAnyObjectByType<PlayableDirector>();
        Transform cam = director.transform, start = Find("CameraStart").transform, end = Find("CameraEnd").transform;
        Run("wait 1");
        Assert.InRange(director.time, 1.0, 1.5);
        // The timeline moves the camera in a straight line from CameraStart to CameraEnd over 3 s.
        // At t = 1.2, for example, it stands 40% of the way.
        Assert.Equal(Vector3.Lerp(start.position, end.position, (float)director.time / 3f), cam.position);
        Run("wait 2.5");
        // After 3.5 s in all, the 3 s clip has ended.
        Assert.Equal(end.position, cam.position);   // the clip is over: it stays at the end

        var track = (TransformTweenTrack)((TimelineAsset)director.playableAsset).GetOutputTracks().Single();
        // With restoreOnStop on, Stop returns the camera to where the replay found it, which is
        // CameraEnd, so the camera moves from mid-way back there.
        track.restoreOnStop = true;
        director.Play();
        Run("wait 1");
        Assert.NotEqual(end.position, cam.position);
        director.Stop();
        Assert.Equal(end.position, cam.position);   // put back where it stood before the timeline
    }
}
