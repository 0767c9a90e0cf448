/*
 * Runs one card's effect for one fighter in a battle step. StepContext carries both fighters, both
 * cards and the weapon damage, plus helpers that await the fighter's animation signal and compute
 * damage. Every effect spends stamina and triggers its animation first. Attack and AllIn then deal
 * damage unless the opponent's card is Dodge or Parry, and Parry counters only Attack. The others
 * add a BattleEffect or restore stamina.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

// ── StepContext ───────────────────────────────────────────────────────────────

public struct StepContext
{
    public BattleEntity self;
    public BattleEntity opponent;
    public CardData     selfCard;
    public CardData     opponentCard;
    public int          weaponDamage;

    // Ждём AnimSignal в animator'е конкретного entity.
    // Если сигнала нет — возвращаем завершённый UniTask.
    public UniTask WaitSelfAnimAsync(CancellationToken token = default)
        => self.GetAnimationSignal()?.WaitForCompleteAsync(5f, token) ?? UniTask.CompletedTask;

    /// <summary>
    /// Both waits pass the same 5f and fall back to a completed task when the entity has no
    /// animation signal, so the effect continues at once.
    /// </summary>
    public UniTask WaitOpponentAnimAsync(CancellationToken token = default)
        => opponent.GetAnimationSignal()?.WaitForCompleteAsync(5f, token) ?? UniTask.CompletedTask;

    /// <summary>
    /// Scales weapon damage by the card coefficient, rounds, then passes the result through the
    /// fighter's stats modifier: 10 × 1.25 = 12.5 rounds to 12, because Mathf.RoundToInt sends
    /// halves to the even number.
    /// </summary>
    public int CalcDamage()
    {
        float baseDmg  = weaponDamage * selfCard.damageCoefficient;
        int   rawDmg   = Mathf.RoundToInt(baseDmg);
        int   finalDmg = self.StatsModifier.ApplyDamageDealt(rawDmg);
        Debug.Log($"[CalcDamage] {self.gameObject.name} | base={rawDmg} mult={self.StatsModifier.damageMult:F2} final={finalDmg}");
        return finalDmg;
    }
}

// ── Implementations ───────────────────────────────────────────────────────────

public class AttackEffect : ICardEffect
{
    public async UniTask ExecuteAsync(StepContext ctx, CancellationToken token = default)
    {
        // Stamina is spent up front, so it is paid even when the hit is later blocked.
        ctx.self.SpendStamina(ctx.selfCard.staminaCost);
        ctx.self.PlayAnimation(ctx.selfCard.animationTrigger);

        await ctx.WaitSelfAnimAsync(token);

        // A missing opponent card counts as not blocked, so the hit lands.
        bool blocked = ctx.opponentCard != null &&
                       (ctx.opponentCard.cardType == CardType.Dodge ||
                        ctx.opponentCard.cardType == CardType.Parry);
        if (!blocked)
        {
            int dmg = ctx.CalcDamage();
            ctx.opponent.TakeDamage(dmg, ctx.self);
        }
    }
}

public class DodgeEffect : ICardEffect
{
    public async UniTask ExecuteAsync(StepContext ctx, CancellationToken token = default)
    {
        ctx.self.SpendStamina(ctx.selfCard.staminaCost);
        ctx.self.PlayAnimation(ctx.selfCard.animationTrigger);

        await ctx.WaitSelfAnimAsync(token);
    }
}

public class ParryEffect : ICardEffect
{
    public async UniTask ExecuteAsync(StepContext ctx, CancellationToken token = default)
    {
        ctx.self.SpendStamina(ctx.selfCard.staminaCost);
        ctx.self.PlayAnimation(ctx.selfCard.animationTrigger);

        await ctx.WaitSelfAnimAsync(token);

        // Анимация контр-удара: если соперник атаковал — урон.
        if (ctx.opponentCard != null && ctx.opponentCard.cardType == CardType.Attack)
        {
            // Only a plain Attack card triggers the counter. Against AllIn there is no counter,
            // and the parrying fighter takes no damage because AllIn treats Parry as blocking.
            ctx.self.PlayAnimation(ctx.selfCard.counterAnimationTrigger);
            await ctx.WaitSelfAnimAsync(token);

            int dmg = ctx.CalcDamage();
            ctx.opponent.TakeDamage(dmg, ctx.self);
        }
    }
}

public class BlockEffect : ICardEffect
{
    public async UniTask ExecuteAsync(StepContext ctx, CancellationToken token = default)
    {
        ctx.self.SpendStamina(ctx.selfCard.staminaCost);
        ctx.self.PlayAnimation(ctx.selfCard.animationTrigger);

        // The card coefficient is reused as a whole armor bonus, so 2.6 gives 3. It is added
        // before the wait, so it is already in place while the animation plays.
        int bonusReduction = Mathf.RoundToInt(ctx.selfCard.damageCoefficient);
        ctx.self.Effects.Add(new BattleEffect(BattleEffectType.BonusArmor, bonusReduction, 1, BattleEffectScope.Step));

        await ctx.WaitSelfAnimAsync(token);
    }
}

public class FeintEffect : ICardEffect
{
    public async UniTask ExecuteAsync(StepContext ctx, CancellationToken token = default)
    {
        ctx.self.SpendStamina(ctx.selfCard.staminaCost);
        ctx.self.PlayAnimation(ctx.selfCard.animationTrigger);

        // Same armor bonus as BlockEffect, built from this card's own coefficient.
        int bonusReduction = Mathf.RoundToInt(ctx.selfCard.damageCoefficient);
        ctx.self.Effects.Add(new BattleEffect(BattleEffectType.BonusArmor, bonusReduction, 1, BattleEffectScope.Step));

        await ctx.WaitSelfAnimAsync(token);
    }
}

public class AllInEffect : ICardEffect
{
    public async UniTask ExecuteAsync(StepContext ctx, CancellationToken token = default)
    {
        ctx.self.SpendStamina(ctx.selfCard.staminaCost);
        ctx.self.PlayAnimation(ctx.selfCard.animationTrigger);

        await ctx.WaitSelfAnimAsync(token);

        bool blocked = ctx.opponentCard != null &&
                       (ctx.opponentCard.cardType == CardType.Dodge ||
                        ctx.opponentCard.cardType == CardType.Parry);
        if (!blocked)
        {
            int dmg = ctx.CalcDamage();
            ctx.opponent.TakeDamage(dmg, ctx.self);
        }

        // Added after the damage, so this step's hit is not amplified by it; healAmount supplies
        // the factor when positive, otherwise 2.
        float amplify = ctx.selfCard.healAmount > 0 ? ctx.selfCard.healAmount : 2f;
        ctx.self.Effects.Add(new BattleEffect(BattleEffectType.DamageAmplify, amplify, 1, BattleEffectScope.Step));
    }
}

public class SecondWindEffect : ICardEffect
{
    public async UniTask ExecuteAsync(StepContext ctx, CancellationToken token = default)
    {
        ctx.self.SpendStamina(ctx.selfCard.staminaCost);
        ctx.self.PlayAnimation(ctx.selfCard.animationTrigger);

        await ctx.WaitSelfAnimAsync(token);
        // Overrides the spend above: with a max of 100 and a cost of 20, stamina goes to 80 and
        // then to 100.
        ctx.self.currentStamina = ctx.self.EffectiveMaxStamina;

        // A coefficient of zero or less falls back to 2; this debuff is scoped to the round, not
        // to the step.
        float multiplier = ctx.selfCard.damageCoefficient > 0 ? ctx.selfCard.damageCoefficient : 2f;
        ctx.self.Effects.Add(new BattleEffect(BattleEffectType.StaminaRegenDebuff, multiplier, 2, BattleEffectScope.Round));
    }
}
