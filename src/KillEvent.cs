/// <summary>
/// Event payload pairing the entity that landed a kill with its victim.
/// </summary>
public struct KillEvent
{
    public BattleEntity Killer;
    public BattleEntity Victim;
}
