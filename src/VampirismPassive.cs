using R3;
using UnityEngine;

public class VampirismPassive : IPassiveEffect
{
    public PassiveSkillData Data { get; }

    public VampirismPassive(PassiveSkillData d)
    {
        Data = d;
    }

    public void Initialize(BattleEntity owner, StatsModifier m)
    {
        // Бонусов к статам нет — срабатывает на нанесённый урон
    }

    public void Subscribe(BattleEntity owner, BattleEventBus bus, SubscriptionBag cd)
    {
        // Владелец нанёс урон другому — лечится на value% от него (мёртвого не поднимаем)
        bus.Damaged
            .Where(evt => evt.Source == owner && evt.Target != owner && owner.IsAlive)
            .Subscribe(evt => owner.Heal(Mathf.RoundToInt(evt.Amount * Data.value / 100f)))
            .AddTo(cd);
    }
}
