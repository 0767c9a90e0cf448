using R3;
using UnityEngine;

public class RegenOnRoundEndPassive : IPassiveEffect
{
    public PassiveSkillData Data { get; }

    public RegenOnRoundEndPassive(PassiveSkillData d)
    {
        Data = d;
    }

    public void Initialize(BattleEntity owner, StatsModifier m)
    {
        // Срабатывает в конце раунда
    }

    public void Subscribe(BattleEntity owner, BattleEventBus bus, SubscriptionBag cd)
    {
        // Живой владелец в конце каждого раунда лечится на value
        bus.RoundEnd
            .Where(_ => owner.IsAlive)
            .Subscribe(_ => owner.Heal(Mathf.RoundToInt(Data.value)))
            .AddTo(cd);
    }
}
