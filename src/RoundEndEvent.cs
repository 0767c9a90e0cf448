/// <summary>
/// Event payload carrying the number of the round that just ended.
/// </summary>
public struct RoundEndEvent
{
    public int Round;
}
