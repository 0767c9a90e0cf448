/// <summary>
/// Event payload recording which entity used which card, and at which step.
/// </summary>
public struct CardUsedEvent
{
    public BattleEntity User;
    public CardData Card;
    public int Step;
}
