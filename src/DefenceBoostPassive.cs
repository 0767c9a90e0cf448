/*
 * Gives the owner a flat defence bonus when passives are initialized; it listens to no battle
 * events.
 */
using UnityEngine;

public class DefenceBoostPassive : IPassiveEffect
{
    public PassiveSkillData Data { get; }

    public DefenceBoostPassive(PassiveSkillData d)
    {
        Data = d;
    }

    /// <summary>
    /// The float value is rounded to the nearest integer, so value 2.6 adds 3 defence.
    /// </summary>
    public void Initialize(BattleEntity owner, StatsModifier m)
    {
        // Защита + value
        m.bonusDefence += Mathf.RoundToInt(Data.value);
    }

    public void Subscribe(BattleEntity owner, BattleEventBus bus, SubscriptionBag cd)
    {
        // Постоянный бонус — событий не слушаем
    }
}
