/// <summary>
/// The five stats an upgrade can raise; Damage is the default value.
/// </summary>
public enum UpgradeStat
{
    Damage,
    Defence,
    MaxHP,
    MaxStamina,
    StaminaRegen
}
