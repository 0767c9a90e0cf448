/// <summary>
/// Карта в руке игрока. Одинаковые CardData в руке — разные экземпляры (сравнение по ссылке).
/// </summary>
public class CardInstance
{
    public CardData Data { get; }
    /// <summary>Позиция карты в руке при раздаче.</summary>
    public int Index { get; }

    public CardInstance(CardData data, int index)
    {
        Data = data;
        Index = index;
    }
}
