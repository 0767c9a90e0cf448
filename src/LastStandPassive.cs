using R3;
using UnityEngine;

public class LastStandPassive : IPassiveEffect
{
    public PassiveSkillData Data { get; }

    public LastStandPassive(PassiveSkillData d)
    {
        Data = d;
    }

    public void Initialize(BattleEntity owner, StatsModifier m)
    {
        // Срабатывает на событие низкого HP
    }

    public void Subscribe(BattleEntity owner, BattleEventBus bus, SubscriptionBag cd)
    {
        // Первый раз за бой HP упало низко — +value к защите (один раз)
        bus.LowHP
            .Where(evt => evt.Entity == owner)
            .Take(1)
            .Subscribe(_ => owner.StatsModifier.bonusDefence += Mathf.RoundToInt(Data.value))
            .AddTo(cd);
    }
}
