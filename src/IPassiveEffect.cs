/// <summary>
/// Passive skill contract exposing its data, an initialize hook given an owner and stat modifier,
/// and a hook that subscribes handlers on a battle event bus.
/// </summary>
public interface IPassiveEffect
{
    PassiveSkillData Data { get; }

    void Initialize(BattleEntity owner, StatsModifier modifier);

    void Subscribe(BattleEntity owner, BattleEventBus bus, SubscriptionBag cd);
}
