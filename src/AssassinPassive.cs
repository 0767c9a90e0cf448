using R3;

public class AssassinPassive : IPassiveEffect
{
    public PassiveSkillData Data { get; }

    private float _applied; // сколько сейчас добавлено к damageMult

    public AssassinPassive(PassiveSkillData d)
    {
        Data = d;
    }

    public void Initialize(BattleEntity owner, StatsModifier m)
    {
        // Эффект создаётся заново на каждый бой — счётчики с нуля; бонус меняется по событиям
    }

    public void Subscribe(BattleEntity owner, BattleEventBus bus, SubscriptionBag cd)
    {
        // Атака владельца на шаге 0 бьёт на value% сильнее.
        // CardUsed приходит до эффекта карты: бонус ставим на ней, снимаем на следующей карте владельца.
        bus.CardUsed
            .Where(evt => evt.User == owner)
            .Subscribe(evt =>
            {
                TakeBack(owner);
                if (evt.Step == 0 && evt.Card.cardType == CardType.Attack)
                {
                    _applied = Data.value / 100f;
                    owner.StatsModifier.damageMult += _applied;
                }
            })
            .AddTo(cd);

        // Раунд кончился — бонус не переносим
        bus.RoundEnd
            .Subscribe(_ => TakeBack(owner))
            .AddTo(cd);
    }

    private void TakeBack(BattleEntity owner)
    {
        owner.StatsModifier.damageMult -= _applied;
        _applied = 0f;
    }
}
