/*
 * Adds a flat maximum stamina bonus to the owner's modifier at initialization, with no event
 * subscriptions.
 */
using UnityEngine;

public class StaminaBoostPassive : IPassiveEffect
{
    public PassiveSkillData Data { get; }

    public StaminaBoostPassive(PassiveSkillData d)
    {
        Data = d;
    }

    /// <summary>
    /// The float value is rounded to an integer, so value 4.6 gives +5 maximum stamina.
    /// </summary>
    public void Initialize(BattleEntity owner, StatsModifier m)
    {
        // Макс. стамина + value
        m.bonusMaxStamina += Mathf.RoundToInt(Data.value);
    }

    public void Subscribe(BattleEntity owner, BattleEventBus bus, SubscriptionBag cd)
    {
        // Постоянный бонус — событий не слушаем
    }
}
