/// <summary>
/// Three upgrade rarity tiers; White is the default value.
/// </summary>
public enum UpgradeRarity
{
    White,
    Blue,
    Gold
}
