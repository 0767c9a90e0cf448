using UnityEngine;
using VContainer;
using VContainer.Unity;
using Cysharp.Threading.Tasks;

public enum UpgradeRarity { White, Blue, Gold }
public enum UpgradeStat   { Damage, Defence, MaxHP, MaxStamina, StaminaRegen }

public class WeaponUpgrade
{
    public UpgradeStat stat;
    public UpgradeRarity rarity;
    public int value;

    public string StatDisplayName() => stat switch
    {
        UpgradeStat.Damage       => "Урон",
        UpgradeStat.Defence      => "Защита",
        UpgradeStat.MaxHP        => "Макс. HP",
        UpgradeStat.MaxStamina   => "Макс. стамина",
        UpgradeStat.StaminaRegen => "Рег. стамины",
        _                        => "?"
    };

    public string RarityDisplayName() => rarity switch
    {
        UpgradeRarity.Blue => "Необычное",
        UpgradeRarity.Gold => "Редкое",
        _                  => "Обычное"
    };
}
