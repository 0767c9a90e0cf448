using UnityEngine;

/// <summary>
/// Глобальное хранилище предмета-валюты игры.
/// Сохраняется между сценами через DontDestroyOnLoad, по аналогии с KeyStorage.
/// </summary>
public class CurrencyStorage : MonoBehaviour
{
    public static CurrencyStorage Instance { get; private set; }

    public ReactiveValue<int> Amount { get; } = new ReactiveValue<int>(0);

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void OnDestroy()
    {
        if (Instance == this) Instance = null;
        Amount.Dispose();
    }

    public void Add(int amount)
    {
        if (amount <= 0)
            return;

        Amount.Value += amount;
    }

    public bool Spend(int amount)
    {
        if (amount <= 0 || Amount.Value < amount)
            return false;

        Amount.Value -= amount;
        return true;
    }

    public void Clear()
    {
        Amount.Value = 0;
    }

    /// <summary>
    /// Загружает количество из сохранения без побочных эффектов.
    /// </summary>
    public void LoadAmount(int amount)
    {
        Amount.Value = amount;
    }
}
