using R3;

public class MomentumPassive : IPassiveEffect
{
    public PassiveSkillData Data { get; }

    private int _attacksInRow;  // атак подряд перед текущей картой
    private float _applied;     // сколько сейчас добавлено к damageMult

    public MomentumPassive(PassiveSkillData d)
    {
        Data = d;
    }

    public void Initialize(BattleEntity owner, StatsModifier m)
    {
        // Эффект создаётся заново на каждый бой — счётчики с нуля; бонус меняется по событиям
    }

    public void Subscribe(BattleEntity owner, BattleEventBus bus, SubscriptionBag cd)
    {
        // CardUsed приходит до эффекта карты: атака получает value% за каждую атаку подряд перед ней.
        // Любая другая карта обнуляет серию и снимает бонус.
        bus.CardUsed
            .Where(evt => evt.User == owner)
            .Subscribe(evt =>
            {
                var m = owner.StatsModifier;
                m.damageMult -= _applied;

                if (evt.Card.cardType == CardType.Attack)
                {
                    _applied = _attacksInRow * Data.value / 100f;
                    _attacksInRow++;
                }
                else
                {
                    _applied = 0f;
                    _attacksInRow = 0;
                }

                m.damageMult += _applied;
            })
            .AddTo(cd);
    }
}
