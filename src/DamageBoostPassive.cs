/// <summary>
/// Multiplies the owner's damage multiplier once at initialization: value 25 turns 1 into 1.25, and
/// two such passives compound to 1.5625.
/// </summary>
public class DamageBoostPassive : IPassiveEffect
{
    public PassiveSkillData Data { get; }

    public DamageBoostPassive(PassiveSkillData d)
    {
        Data = d;
    }

    public void Initialize(BattleEntity owner, StatsModifier m)
    {
        // Урон × (1 + value%)
        m.damageMult *= 1f + Data.value / 100f;
    }

    public void Subscribe(BattleEntity owner, BattleEventBus bus, SubscriptionBag cd)
    {
        // Постоянный бонус — событий не слушаем
    }
}
