/*
 * Plays the game end to end in the scene. Each fact starts a new or continued game, walks the
 * player into a battle zone with WalkZ, and drives input with Run lines such as "key", "click",
 * "hover" and "wait". Results are read back from objects found by name, from label text and from
 * the Screen() dump of UI elements. The facts cover winning and the upgrade offer, losing and the
 * inheritance menu, the menu and heal shop being shut in battle, card selection and step play, and
 * tooltips and the inventory.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests : GameTest
{
    /// <summary>
    /// Counts live card views: a hand shows five, and one goes away per played step.
    /// </summary>
    static int Cards => Object.FindObjectsByType<CardView>(FindObjectsSortMode.None).Length;

    [Fact]
    public void WonBattlePaysUpgradesAndFreesTheWay()
    {
        NewGame();
        // Fixes the random seed before the fight so its draws repeat from run to run.
        Run("seed 1");
        WalkZ(21);
        var skeleton = Find("Skeleton").GetComponent<EnemyBattleEntity>();
        Assert.True(BattleManager.Instance.IsBattleActive);
        Assert.False(ThirdPersonController.Instance.enabled);
        Assert.Equal(5, Cards);
        Fight();
        Assert.False(skeleton.IsAlive);
        Assert.True(Player.IsAlive);
        Assert.Equal("Победа!", Text("ResultLabel"));
        Assert.Equal(50, CurrencyStorage.Instance.Amount.Value);

        var t = WeaponUpgradeTracker.Instance;
        var panel = Find("WeaponUpgradePanel");
        WaitUntil(() => panel.activeInHierarchy);
        string[] rarity = { Text("Upgrade1Rarity"), Text("Upgrade2Rarity"), Text("Upgrade3Rarity") };
        // A battle counter resets to 0 when any offer reaches its rarity (above "Обычное" for
        // blue, "Редкое" for gold); otherwise it counts this battle as 1.
        Assert.Equal(rarity.Any(r => r != "Обычное") ? 0 : 1, t.BattlesWithoutBlue);
        Assert.Equal(rarity.Contains("Редкое") ? 0 : 1, t.BattlesWithoutGold);
        string label = Text("Upgrade1Stat");   // e.g. "Макс. HP +20"
        TakeFirstUpgrade();
        // The text before " +" picks the tracker property, and it must equal the number after the
        // last '+', so "Макс. HP +20" needs BonusMaxHP to be 20; an unknown name gives -1 and
        // fails.
        int gained = label.Substring(0, label.LastIndexOf(" +")) switch
        {
            "Урон" => t.BonusDamage, "Защита" => t.BonusDefence, "Макс. HP" => t.BonusMaxHP,
            "Макс. стамина" => t.BonusMaxStamina, "Рег. стамины" => t.BonusStaminaRegen, _ => -1,
        };
        Assert.Equal(int.Parse(label.Substring(label.LastIndexOf('+') + 1)), gained);
        Assert.False(panel.activeSelf);
        Assert.False(Find("BattleZoneSkeleton").activeSelf);
        Assert.False(BattleManager.Instance.IsBattleActive);
        Assert.False(Find("BattleCanvas").activeSelf);
        Assert.True(ThirdPersonController.Instance.enabled);
    }

    [Fact]
    public void LostBattleLeadsThroughInheritanceToANewLifeWithTheSkills()
    {
        NewGame();
        WalkZ(4);
        // Opens the chest near the start and takes its single skill, which Single below requires.
        Run("key e", "wait 1.5", "click Take", "wait 0.5");
        SkillData skill = Player.skillLoadout.GetAll().Single();
        var dragon = Object.FindAnyObjectByType<DragonBattleEntity>();
        Run("seed 2");
        WalkAround(30f);
        WalkZ(31f);
        Assert.True(BattleManager.Instance.IsBattleActive);
        Fight();
        Assert.False(Player.IsAlive);
        Assert.True(dragon.IsAlive);
        Assert.False(BattleManager.Instance.IsBattleActive);
        Assert.False(ThirdPersonController.Instance.enabled);
        // The menu is still hidden 1.5 s after the loss and shown by 2.1 s.
        Run("wait 1.5");
        Assert.False(Find("InheritanceMenu").activeSelf);   // shown only after the delay
        Run("wait 0.6");
        Assert.True(Find("InheritanceMenu").activeSelf);
        Assert.Contains($"SkillCardName: \"{skill.skillName}\"", Screen());
        Run("hover SkillCard(Clone)");
        Assert.True(Find("Tooltip").activeSelf);
        Assert.Equal(skill.description, Text("TooltipDescription"));
        Run("unhover SkillCard(Clone)");
        Assert.False(Find("Tooltip").activeSelf);

        Run("click NextLife", "wait 0.1");
        Assert.False(Find("InheritanceMenu").activeSelf);
        Run("click WeaponSword", "click Enter", "wait 0.5");
        // A new life starts at the origin with 100 HP and keeps the very same inherited skill
        // object.
        Assert.Equal(Vector3.zero, Player.transform.position);
        Assert.Equal(100, Player.currentHP);
        Assert.Same(skill, Player.skillLoadout.GetAll().Single());
        Assert.True(Find("BattleZoneDragon").activeSelf);
        Assert.InRange(dragon.currentHP, 1, 199);   // the dragon keeps its wounds across lives
        Assert.False(Object.FindAnyObjectByType<ChestInteractable>().IsOpened);
        Assert.True(ThirdPersonController.Instance.enabled);
    }

    [Fact]
    public void BattleKeepsTheMenuAndHealShopShut()
    {
        // A save with 100 currency and 50 HP leaves the battle as the only reason for the heal
        // shop to stay shut.
        Continue(new SaveData { selectedWeaponName = "Sword", currency = 100 });
        WalkZ(21);
        Player.currentHP = 50;   // hurt: only the battle keeps the heal shop shut
        Run("key r", "wait 0.3");
        Assert.False(Object.FindAnyObjectByType<HealShopUI>().IsPanelOpen());
        // Escape in battle must not leave the Dungeon scene.
        Run("key escape", "wait 0.1");
        Assert.Equal("Dungeon", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.True(BattleManager.Instance.IsBattleActive);
    }

    [Fact]
    public void HandShowsCardsSelectsThroughThePlayerAndPlaysThemOutStepByStep()
    {
        NewGame();
        Run("seed 1");
        WalkZ(21);
        Run("wait 1");   // the deal animation
        var hand = Player.currentHand;
        string s = Screen();
        for (int i = 0; i < 5; i++)
        {
            // Repeated names in the dump carry "#2", "#3" and so on; the first has no suffix.
            string n = i == 0 ? "" : "#" + (i + 1);
            Assert.Contains($"CardName{n}: \"{hand[i].Data.cardName}\"", s);
            Assert.Contains($"CardCost{n}: \"{hand[i].Data.staminaCost}\"", s);
        }
        Assert.Contains("Confirm: button interactable=false", s);

        var first = (RectTransform)Find("Card(Clone)").transform;
        float y = first.anchoredPosition.y;
        Run("click Card(Clone)");
        Assert.Same(hand[0], Player.selectedCards.Single());
        Assert.Equal(hand[0].Data.cardName, Text("Step1Card"));
        Assert.Equal(y + 30f, first.anchoredPosition.y);   // a selected card stands raised
        Run("click Card(Clone)");
        Assert.Empty(Player.selectedCards);
        Assert.Equal("", Text("Step1Card"));
        Assert.Equal(y, first.anchoredPosition.y);

        // Steps fill in click order, so the second card clicked lands in step 2.
        Run("click Card(Clone)#3", "click Card(Clone)#2");
        Assert.Equal(hand[1].Data.cardName, Text("Step2Card"));
        // Confirm is enabled exactly when the player reports it is ready.
        Assert.Equal(Player.IsReadyToConfirm(), Screen().Contains("Confirm: button interactable=true"));
        Run("click Card(Clone)#4", "click Card(Clone)#5");
        Assert.Equal(3, Player.selectedCards.Count);
        Assert.True(Player.SelectedStaminaCost() <= Player.currentStamina);
        Assert.Contains("Confirm: button interactable=true", Screen());

        Run("click Confirm");
        // Cards stay until the first step plays, then one goes per step with its highlight shown;
        // after three steps, round 2 deals five again.
        Assert.Equal(5, Cards);
        WaitUntil(() => Cards == 4);
        Assert.True(Find("Step1Highlight").activeSelf);
        // Cards cannot be clicked while the steps play out.
        Assert.Contains("Card(Clone): button interactable=false", Screen());
        WaitUntil(() => Cards == 3);
        Assert.True(Find("Step2Highlight").activeSelf);
        WaitUntil(() => Cards == 2);
        WaitUntil(() => Text("Round") == "Раунд 2");
        Assert.Equal(5, Cards);
    }

    [Fact]
    public void InventoryListsEquippedSkillsAndSkillCardsShowTooltips()
    {
        NewGame();
        WalkZ(4);
        Run("key e", "wait 1.5", "hover ChestSkillCard");
        // The chest's skill is found in the database by the name the chest shows.
        SkillData skill = Assets.SkillDatabase.allSkills.Single(x => x.skillName == Text("ChestSkillName"));
        Assert.True(Find("Tooltip").activeSelf);
        Assert.Equal(skill.skillName, Text("TooltipName"));
        Assert.Equal(skill.IsActive ? "Активный" : "Пассивный", Text("TooltipCategory"));
        Assert.Equal(skill.description, Text("TooltipDescription"));
        Run("unhover ChestSkillCard");
        Assert.False(Find("Tooltip").activeSelf);

        Run("click Take", "wait 0.5");
        WalkZ(21);
        Assert.False(Find("InventoryPanel").activeSelf);
        // The inventory button opens and shuts the panel during battle.
        Run("click Inventory", "wait 0.5");
        Assert.Contains($"SkillCardName: \"{skill.skillName}\"", Screen());
        Run("click Inventory", "wait 0.5");
        Assert.False(Find("InventoryPanel").activeSelf);
    }
}
