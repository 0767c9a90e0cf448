/*
 * Builds a hand of three weapon upgrade cards, each with a different stat and a rarity. Generate
 * first picks which slots are forced to Blue or Gold from the streak counters it is given. It then
 * shuffles the five stats and takes the first three, and fills each unforced slot with RollRarity.
 * Values are read from the table by stat row and rarity column. No state is kept between calls.
 */
using UnityEngine;

public static class WeaponUpgradeGenerator
{
    // Урон  : 10 / 20 / 30
    // Защита: 10 / 15 / 20
    // ЗдоровИе: 20 / 35 / 50
    // Выносл: 10 / 20 / 30
    // Реген : 10 / 20 / 30
    private static readonly int[,] Values =
    {
        { 10, 20, 30 },
        { 10, 15, 20 },
        { 20, 35, 50 },
        { 10, 20, 30 },
        { 10, 20, 30 },
    };

    public static WeaponUpgrade[] Generate(int battlesWithoutBlue, int battlesWithoutGold, float goldChance, float blueChance)
    {
        // ── Индексы гарантированных слотов ──────────────────────────────────
        bool forceBlue = battlesWithoutBlue >= 2;
        bool forceGold = battlesWithoutGold >= 4;

        int blueSlot = forceBlue ? Random.Range(0, 3) : -1;
        int goldSlot = -1;

        if (forceGold)
        {
            goldSlot = Random.Range(0, 3);
            // Int Random.Range excludes its maximum, so slots run 0 to 2. On a collision Gold
            // moves to the next slot, so slot 2 wraps to 0.
            if (goldSlot == blueSlot)
                goldSlot = (goldSlot + 1) % 3;
        }

        // ── Все статы, перемешанные ──────────────────────────────────────────
        UpgradeStat[] allStats =
        {
            UpgradeStat.Damage,
            UpgradeStat.Defence,
            UpgradeStat.MaxHP,
            UpgradeStat.MaxStamina,
            UpgradeStat.StaminaRegen,
        };
        // This Fisher–Yates shuffle means the first three entries give three distinct stats.
        for (int i = allStats.Length - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            (allStats[i], allStats[j]) = (allStats[j], allStats[i]);
        }

        // ── Формируем 3 карточки ─────────────────────────────────────────────
        var result = new WeaponUpgrade[3];

        for (int i = 0; i < 3; i++)
        {
            UpgradeRarity rarity;

            if (i == goldSlot)
                rarity = UpgradeRarity.Gold;
            else if (i == blueSlot)
                rarity = UpgradeRarity.Blue;
            else
                rarity = RollRarity(goldChance, blueChance);

            UpgradeStat stat = allStats[i];
            // The casts index row by stat and column by rarity, so the table must keep that enum
            // order and size.
            result[i] = new WeaponUpgrade
            {
                stat = stat,
                rarity = rarity,
                value = Values[(int)stat, (int)rarity],
            };
        }

        return result;
    }

    private static UpgradeRarity RollRarity(float goldChance, float blueChance)
    {
        float roll = Random.value;
        // The chances are cumulative. With gold 0.1 and blue 0.3, a roll of 0.25 gives Blue and a
        // roll of 0.5 gives White.
        if (roll < goldChance) return UpgradeRarity.Gold;
        if (roll < goldChance + blueChance) return UpgradeRarity.Blue;
        return UpgradeRarity.White;
    }
}
