using System.Collections.Generic;
using UnityEngine;

public class EnemyBattleEntity : BattleEntity
{
    [Header("Animators")]
    public RuntimeAnimatorController defaultAnimator;  // анимации на пути до босса (патруль)
    public RuntimeAnimatorController battleAnimator;    // боевые анимации

    // Карты, выбранные на текущий раунд
    public List<CardData> selectedCards { get; private set; } = new List<CardData>();

    protected override void OnHealthChanged()
    {
        GetBattleUI()?.UpdateEnemyHP(currentHP, EffectiveMaxHP);
    }

    protected override void OnStaminaChanged()
    {
        GetBattleUI()?.UpdateEnemyStamina(currentStamina, EffectiveMaxStamina);
    }

    // Выбирает карты на текущий раунд, пока хватает стамины
    public void PlanRound(int stepCount)
    {
        List<CardData> pool = CardPool;

        // Перемешиваем деку
        for (int i = pool.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            (pool[i], pool[j]) = (pool[j], pool[i]);
        }

        selectedCards = new List<CardData>();
        int remainingStamina = currentStamina;

        foreach (CardData card in pool)
        {
            if (selectedCards.Count >= stepCount) break;
            int effectiveStaminaCost = StatsModifier.ApplyStaminaCost(card.staminaCost);
            if (effectiveStaminaCost <= remainingStamina)
            {
                selectedCards.Add(card);
                remainingStamina -= effectiveStaminaCost;
            }
        }
    }

    // Возвращает карту для данного шага
    public CardData GetCardForStep(int step)
    {
        return step < selectedCards.Count ? selectedCards[step] : null;
    }

    // Меняет анимационный контроллер на боевой (вызывается BattleManager перед боем)
    public void EnterBattle()
    {
        Animator anim = GetAnimator();
        if (anim != null && battleAnimator != null)
            anim.runtimeAnimatorController = battleAnimator;
    }

    // Возвращает дефолтный контроллер после боя
    public void ExitBattle()
    {
        Animator anim = GetAnimator();
        if (anim != null && defaultAnimator != null)
            anim.runtimeAnimatorController = defaultAnimator;
    }

    // Вызывается при смерти: включает боевой контроллер и сразу запускает анимацию смерти.
    public void ApplyDeathVisual()
    {
        Animator anim = GetAnimator();
        if (anim == null) return;

        // На случай если босса убили бы до вызова EnterBattle() через другой путь —
        // переключаем на боевой контроллер, чтобы анимация смерти была корректной.
        if (battleAnimator != null)
            anim.runtimeAnimatorController = battleAnimator;

        anim.SetTrigger("Death");
    }
}
