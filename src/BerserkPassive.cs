using R3;

public class BerserkPassive : IPassiveEffect
{
    public PassiveSkillData Data { get; }

    private float _applied; // сколько сейчас добавлено к damageMult

    public BerserkPassive(PassiveSkillData d)
    {
        Data = d;
    }

    public void Initialize(BattleEntity owner, StatsModifier m)
    {
        // Эффект создаётся заново на каждый бой — счётчики с нуля; бонус меняется по событиям
    }

    public void Subscribe(BattleEntity owner, BattleEventBus bus, SubscriptionBag cd)
    {
        // В начале раунда: бонус = value% × доля потерянного HP (заменяет прошлый)
        bus.RoundStart
            .Subscribe(_ =>
            {
                var m = owner.StatsModifier;
                float missing = 1f - (float)owner.currentHP / owner.EffectiveMaxHP;

                m.damageMult -= _applied;
                _applied = Data.value / 100f * missing;
                m.damageMult += _applied;
            })
            .AddTo(cd);
    }
}
