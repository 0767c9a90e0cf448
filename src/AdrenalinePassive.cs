using R3;
using UnityEngine;

public class AdrenalinePassive : IPassiveEffect
{
    public PassiveSkillData Data { get; }

    public AdrenalinePassive(PassiveSkillData d)
    {
        Data = d;
    }

    public void Initialize(BattleEntity owner, StatsModifier m)
    {
        // Этот эффект не имеет пассивных бонусов к статам — он срабатывает на событие
    }

    public void Subscribe(BattleEntity owner, BattleEventBus bus, SubscriptionBag cd)
    {
        // Реагируем на использование уклонения владельцем
        bus.CardUsed
            .Where(evt => evt.User == owner && evt.Card.cardType == CardType.Dodge)
            .Subscribe(evt =>
            {
                // Проверяем условие: доля HP ниже порога (value в процентах)
                float hpRatio = (float) owner.currentHP / owner.EffectiveMaxHP;
                // Example: value 30 gives 0.3, so at 25 of 100 HP the refund fires, but at exactly
                // 30 HP it does not.
                float thresholdRatio = Data.value / 100f;

                if (hpRatio < thresholdRatio)
                {
                    // Возвращаем стамину, потраченную на карту уклонения
                    int staminaRefund = evt.Card.staminaCost;
                    // The refund is capped at the effective maximum: with max 10, current 8 and
                    // cost 5, stamina becomes 10.
                    owner.currentStamina = Mathf.Min(owner.EffectiveMaxStamina, owner.currentStamina + staminaRefund);
                    owner.NotifyStaminaChanged();
                }
            })
            .AddTo(cd);
    }
}
