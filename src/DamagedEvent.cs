/// <summary>
/// Event payload recording that a target took an amount of damage from a source entity.
/// </summary>
public struct DamagedEvent
{
    public BattleEntity Target;
    public BattleEntity Source;
    public int Amount;
}
