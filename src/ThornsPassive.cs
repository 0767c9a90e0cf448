using R3;
using UnityEngine;

public class ThornsPassive : IPassiveEffect
{
    public PassiveSkillData Data { get; }

    public ThornsPassive(PassiveSkillData d)
    {
        Data = d;
    }

    public void Initialize(BattleEntity owner, StatsModifier m)
    {
        // Бонусов к статам нет — срабатывает на урон
    }

    public void Subscribe(BattleEntity owner, BattleEventBus bus, SubscriptionBag cd)
    {
        // Владельца ударил кто-то другой — возвращаем value% полученного урона
        bus.Damaged
            .Where(evt => evt.Target == owner && evt.Source != null && evt.Source != owner)
            .Subscribe(evt =>
            {
                int reflected = Mathf.RoundToInt(evt.Amount * Data.value / 100f);
                // 0 — не бьём: так обрывается цепочка шипы ↔ шипы
                if (reflected > 0)
                    evt.Source.TakeDamage(reflected, owner);
            })
            .AddTo(cd);
    }
}
