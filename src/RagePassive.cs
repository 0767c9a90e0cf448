using R3;

public class RagePassive : IPassiveEffect
{
    public PassiveSkillData Data { get; }

    public RagePassive(PassiveSkillData d)
    {
        Data = d;
    }

    public void Initialize(BattleEntity owner, StatsModifier m)
    {
        // Бонус копится в бою; StatsModifier сбрасывается к следующему бою
    }

    public void Subscribe(BattleEntity owner, BattleEventBus bus, SubscriptionBag cd)
    {
        // Каждый пропущенный удар (урон > 0) — +value% к урону до конца боя
        bus.Damaged
            .Where(evt => evt.Target == owner && evt.Amount > 0)
            .Subscribe(_ => owner.StatsModifier.damageMult += Data.value / 100f)
            .AddTo(cd);
    }
}
