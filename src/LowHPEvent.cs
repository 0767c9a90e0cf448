/// <summary>
/// Event payload giving an entity and its health as a float percentage.
/// </summary>
public struct LowHPEvent
{
    public BattleEntity Entity;
    public float HPPercent;
}
