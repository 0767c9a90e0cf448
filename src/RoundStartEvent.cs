/// <summary>
/// Event payload carrying the number of the round that is starting.
/// </summary>
public struct RoundStartEvent
{
    public int Round;
}
