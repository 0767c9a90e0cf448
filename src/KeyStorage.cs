/// <summary>
/// Глобальный флаг ключа от двери. Статический — живёт между сценами.
/// </summary>
public static class KeyStorage
{
    public static bool HasKey { get; set; }
}
