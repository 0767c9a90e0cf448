/// <summary>
/// When a passive fires: Constant, or one of six battle events.
/// </summary>
public enum PassiveTrigger
{
    Constant,
    OnRoundStart,
    OnRoundEnd,
    OnDamaged,
    OnCardUsed,
    OnKill,
    OnLowHP
}
