/*
 * Raises the owner's maximum HP by a flat amount at initialization and reacts to no events.
 */
using UnityEngine;

public class HPBoostPassive : IPassiveEffect
{
    public PassiveSkillData Data { get; }

    public HPBoostPassive(PassiveSkillData d)
    {
        Data = d;
    }

    /// <summary>
    /// The value is rounded before adding, so value 9.7 gives +10 max HP.
    /// </summary>
    public void Initialize(BattleEntity owner, StatsModifier m)
    {
        // Макс. HP + value
        m.bonusMaxHP += Mathf.RoundToInt(Data.value);
    }

    public void Subscribe(BattleEntity owner, BattleEventBus bus, SubscriptionBag cd)
    {
        // Постоянный бонус — событий не слушаем
    }
}
