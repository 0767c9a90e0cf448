/*
 * Adds a flat stamina regeneration bonus to the owner's modifier at initialization and subscribes
 * to no events.
 */
using UnityEngine;

public class StaminaRegenBoostPassive : IPassiveEffect
{
    public PassiveSkillData Data { get; }

    public StaminaRegenBoostPassive(PassiveSkillData d)
    {
        Data = d;
    }

    /// <summary>
    /// The value is rounded to the nearest integer, so value 1.8 adds 2 regeneration.
    /// </summary>
    public void Initialize(BattleEntity owner, StatsModifier m)
    {
        // Реген стамины + value
        m.bonusStaminaRegen += Mathf.RoundToInt(Data.value);
    }

    public void Subscribe(BattleEntity owner, BattleEventBus bus, SubscriptionBag cd)
    {
        // Постоянный бонус — событий не слушаем
    }
}
