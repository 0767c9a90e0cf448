/*
 * Checks game rules without scenes or clicks. It covers how WeaponUpgradeGenerator picks rarities
 * and values, and how WeaponUpgradeTracker adds bonuses to a player entity and counts battles
 * since the last Blue or Gold upgrade. It also covers how the four-slot loadout fills slots and
 * feeds the card pool, and how GameSaveSystem writes and reads SaveData in the test's data folder.
 * Entities come from GameTest.Entity with the sword, so the base stats seen after a reset are the
 * sword's.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Upgrades, the skill loadout and the save file.
public class ProgressRuleTests : GameTest
{
    [Fact]
    public void UpgradeRarityIsForcedBlueAfterTwoAndGoldAfterFourPlainBattles()
    {
        // Expected value for each stat and rarity. The row is the stat's enum value and the column
        // is the rarity's, so an upgrade's value is fixed by those two alone.
        int[,] values = { { 10, 20, 30 }, { 10, 15, 20 }, { 20, 35, 50 }, { 10, 20, 30 }, { 10, 20, 30 } };
        int Count(WeaponUpgrade[] u, UpgradeRarity r) => u.Count(x => x.rarity == r);
        // Ten seeds check that the forced rarities hold across more than one random draw.
        for (int seed = 0; seed < 10; seed++)
        {
            Random.InitState(seed);
            // With both chances at 0, rarity is decided only by the first two arguments, which act
            // as the battles without Blue and without Gold. With 1 and 3 all three cards stay
            // White. A count of 2 forces one Blue, 4 forces one Gold, and both together force one
            // of each. A fourth argument of 1 makes all three cards Blue.
            var plain = WeaponUpgradeGenerator.Generate(1, 3, 0f, 0f);
            var blue = WeaponUpgradeGenerator.Generate(2, 0, 0f, 0f);
            var gold = WeaponUpgradeGenerator.Generate(0, 4, 0f, 0f);
            var both = WeaponUpgradeGenerator.Generate(2, 4, 0f, 0f);
            var rolled = WeaponUpgradeGenerator.Generate(0, 0, 0f, 1f);
            Assert.Equal(3, Count(plain, UpgradeRarity.White));
            Assert.Equal(1, Count(blue, UpgradeRarity.Blue));
            Assert.Equal(1, Count(gold, UpgradeRarity.Gold));
            Assert.Equal((1, 1), (Count(both, UpgradeRarity.Blue), Count(both, UpgradeRarity.Gold)));
            Assert.Equal(3, Count(rolled, UpgradeRarity.Blue));
            foreach (var u in new[] { plain, blue, gold, both, rolled })
            {
                // Whatever the rarities, the three cards of one offer name three different stats.
                Assert.Equal(3, u.Select(x => x.stat).Distinct().Count());
                Assert.All(u, x => Assert.Equal(values[(int)x.stat, (int)x.rarity], x.value));
            }
        }
    }

    [Fact]
    public void UpgradeTrackerAddsToThePlayersStatsCountsBattlesAndResetsForANewLife()
    {
        var t = new GameObject("Tracker").AddComponent<WeaponUpgradeTracker>();
        var p = Entity<PlayerBattleEntity>("P", Assets.Sword);
        (UpgradeStat stat, int value)[] ups = { (UpgradeStat.Damage, 10), (UpgradeStat.Defence, 15), (UpgradeStat.MaxHP, 20), (UpgradeStat.MaxStamina, 30), (UpgradeStat.StaminaRegen, 20) };
        // Sword base stats are 20/0/100/100/25, and a second MaxHP upgrade stacks on the first.
        // That gives damage 20+10=30, defence 0+15=15, max HP 100+20+35=155, stamina 100+30=130
        // and regen 25+20=45.
        foreach (var (stat, value) in ups) t.ApplyUpgrade(new WeaponUpgrade { stat = stat, value = value }, p);
        t.ApplyUpgrade(new WeaponUpgrade { stat = UpgradeStat.MaxHP, value = 35 }, p);
        Assert.Equal(new[] { 30, 15, 155, 130, 45 }, new[] { p.EffectiveWeaponDamage, p.EffectiveDefence, p.EffectiveMaxHP, p.EffectiveMaxStamina, p.EffectiveStaminaRegen });

        // RecordBattle's first flag zeroes the count without Blue and its second zeroes the count
        // without Gold. A count that is not zeroed grows by one, so (2,2) becomes (0,3) and then
        // (1,0).
        t.RecordBattle(false, false);
        t.RecordBattle(false, false);
        Assert.Equal((2, 2), (t.BattlesWithoutBlue, t.BattlesWithoutGold));
        t.RecordBattle(true, false);
        Assert.Equal((0, 3), (t.BattlesWithoutBlue, t.BattlesWithoutGold));
        t.RecordBattle(false, true);
        Assert.Equal((1, 0), (t.BattlesWithoutBlue, t.BattlesWithoutGold));

        // A new life drops every bonus, returning to the sword's base stats, and zeroes both
        // counters.
        t.ResetForNewLife();
        Assert.Equal(new[] { 20, 0, 100, 100, 25 }, new[] { p.EffectiveWeaponDamage, p.EffectiveDefence, p.EffectiveMaxHP, p.EffectiveMaxStamina, p.EffectiveStaminaRegen });
        Assert.Equal((0, 0), (t.BattlesWithoutBlue, t.BattlesWithoutGold));
    }

    [Fact]
    public void LoadoutFillsFreeSlotsSplitsActiveFromPassiveAndFeedsTheCardPool()
    {
        var p = Entity<PlayerBattleEntity>("P", Assets.Sword);
        var l = p.skillLoadout;
        SkillData strike = Assets.Skill("PowerStrike"), skin = Assets.Skill("IronSkin"), thorns = Assets.Skill("Thorns"),
            rage = Assets.Skill("Rage"), momentum = Assets.Skill("Momentum");
        // Equip returns the slot it used, which is the lowest free one, and returns -1 once all
        // four slots are taken, so Momentum is refused.
        Assert.Equal(new[] { 0, 1, 2, 3, -1 }, new[] { strike, thorns, skin, rage, momentum }.Select(l.Equip).ToArray());
        Assert.Equal(0, l.FreeSlots);
        // PowerStrike and IronSkin give cards and Thorns and Rage give passives; each list keeps
        // slot order.
        Assert.Equal(new[] { strike.cardData, skin.cardData }, l.GetActiveCards());
        Assert.Equal(new[] { thorns.passiveData, rage.passiveData }, l.GetPassives());
        Assert.Equal(new[] { strike.cardData, skin.cardData }, p.CardPool.Skip(9));   // after the sword's 9 cards

        // Removing Thorns frees slot 1, so Momentum fills that slot rather than the end, and
        // GetAll lists the slots in order.
        l.Unequip(thorns);
        Assert.Equal(1, l.FreeSlots);
        Assert.Equal(1, l.Equip(momentum));
        Assert.Equal(new[] { strike, momentum, skin, rage }, l.GetAll());
        // ClearAll empties all four slots, and the card pool shrinks back to the sword's own 9
        // cards.
        l.ClearAll();
        Assert.Equal(4, l.FreeSlots);
        Assert.Equal(9, p.CardPool.Count);
    }

    [Fact]
    public void SaveFileRoundTripsEveryKindOfFieldAndABrokenFileLoadsAsNone()
    {
        // The data folder is fresh, so Load returns null rather than a default SaveData.
        Assert.False(GameSaveSystem.HasSave);
        Assert.Null(GameSaveSystem.Load());
        var d = new SaveData
        {
            posX = 1.5f, posZ = -2.25f, rotY = 90f, playerHP = 42, selectedWeaponName = "Axe",
            equippedSkillNames = new[] { "Thorns", "IronSkin" }, aliveSkillNames = new[] { "Rage" },
            defeatedBattleZoneNames = new[] { "BattleZoneSkeleton" }, openedChestNames = new[] { "SkillChest" },
            openedDoorNames = new[] { "Door" }, activatedToggleNames = new[] { "LeverSwitch" }, currency = 123,
            bonusDamage = 1, bonusDefence = 2, bonusMaxHP = 3, bonusMaxStamina = 4, bonusStaminaRegen = 5,
            battlesWithoutBlue = 6, battlesWithoutGold = 7, chestKeyCollected = true, dragonHP = 77,
        };
        GameSaveSystem.Save(d);
        Assert.True(GameSaveSystem.HasSave);
        SaveData r = GameSaveSystem.Load();
        // posY was never set, so it reads back as 0.
        Assert.Equal((1.5f, 0f, -2.25f, 90f, 42, "Axe"), (r.posX, r.posY, r.posZ, r.rotY, r.playerHP, r.selectedWeaponName));
        // Each name array is joined with commas and the six results with bars, so one string
        // compare checks the content and order of all of them.
        string Names(SaveData x) => string.Join("|", new[] { x.equippedSkillNames, x.aliveSkillNames, x.defeatedBattleZoneNames,
            x.openedChestNames, x.openedDoorNames, x.activatedToggleNames }.Select(a => string.Join(",", a)));
        Assert.Equal(Names(d), Names(r));
        Assert.Equal(new[] { 123, 1, 2, 3, 4, 5, 6, 7, 77 }, new[] { r.currency, r.bonusDamage, r.bonusDefence, r.bonusMaxHP,
            r.bonusMaxStamina, r.bonusStaminaRegen, r.battlesWithoutBlue, r.battlesWithoutGold, r.dragonHP });
        Assert.True(r.chestKeyCollected);

        GameSaveSystem.Save(new SaveData());
        Assert.Equal((-1, -1), (GameSaveSystem.Load().playerHP, GameSaveSystem.Load().dragonHP));   // "not saved" stays -1

        // save.json in the data folder is the file GameSaveSystem reads. Unreadable content makes
        // Load return null, and Clear still removes the file.
        File.WriteAllText(Path.Combine(DataDir, "save.json"), "{ broken");
        Assert.Null(GameSaveSystem.Load());
        GameSaveSystem.Clear();
        Assert.False(GameSaveSystem.HasSave);
    }
}
