using R3;

public class ExecutionPassive : IPassiveEffect
{
    public PassiveSkillData Data { get; }

    public ExecutionPassive(PassiveSkillData d)
    {
        Data = d;
    }

    public void Initialize(BattleEntity owner, StatsModifier m)
    {
        // Логика встроена в Subscribe
    }

    public void Subscribe(BattleEntity owner, BattleEventBus bus, SubscriptionBag cd)
    {
        // Реагируем когда владелец нанёс урон
        bus.Damaged
            .Where(evt => evt.Source == owner && evt.Amount > 0 && evt.Target != null && evt.Target.IsAlive)
            .Subscribe(evt =>
            {
                float targetHpRatio = (float)evt.Target.currentHP / evt.Target.EffectiveMaxHP;

                // Если цель ниже 15% HP — добиваем её
                if (targetHpRatio < 0.15f)
                {
                    // Урон, равный текущему HP цели
                    evt.Target.TakeDamage(evt.Target.currentHP, owner);
                }
            })
            .AddTo(cd);
    }
}
