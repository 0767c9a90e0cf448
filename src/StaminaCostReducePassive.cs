using UnityEngine;

public class StaminaCostReducePassive : IPassiveEffect
{
    public PassiveSkillData Data { get; }

    public StaminaCostReducePassive(PassiveSkillData d)
    {
        Data = d;
    }

    public void Initialize(BattleEntity owner, StatsModifier m)
    {
        // Цена карт в стамине − value
        m.staminaCostReduction += Mathf.RoundToInt(Data.value);
    }

    public void Subscribe(BattleEntity owner, BattleEventBus bus, SubscriptionBag cd)
    {
        // Постоянный бонус — событий не слушаем
    }
}
