using UnityEngine;

/// <summary>
/// Бонусы к характеристикам сущности на бой (пассивы и т.п.).
/// Сбрасывается в начале боя и при инициализации пассивов.
/// </summary>
public class StatsModifier
{
    public int bonusDefence;
    public int bonusMaxHP;
    public int bonusMaxStamina;
    public int bonusStaminaRegen;
    public int bonusDamage;
    /// <summary>Множитель наносимого урона (1 — без изменений).</summary>
    public float damageMult = 1f;
    public int staminaCostReduction;

    /// <summary>Урон, который наносит сущность: сырой урон × множитель.</summary>
    public int ApplyDamageDealt(int raw) => Mathf.RoundToInt(raw * damageMult);

    /// <summary>Урон, который получает сущность: за вычетом защиты, не меньше 0.</summary>
    public int ApplyDamageReceived(int amount, int defence) => Mathf.Max(0, amount - defence);

    /// <summary>Цена карты в стамине с учётом снижения, не меньше 0.</summary>
    public int ApplyStaminaCost(int cost) => Mathf.Max(0, cost - staminaCostReduction);

    public void Reset()
    {
        bonusDefence = 0;
        bonusMaxHP = 0;
        bonusMaxStamina = 0;
        bonusStaminaRegen = 0;
        bonusDamage = 0;
        damageMult = 1f;
        staminaCostReduction = 0;
    }
}
