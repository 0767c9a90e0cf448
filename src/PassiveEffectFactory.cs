/*
 * Turns a passive skill asset into the effect object that runs it. The class is chosen by the
 * asset's effect type, and the whole asset goes into the constructor so the effect can read its
 * values.
 */
using System;

/// <summary>Фабрика. Создаёт нужный IPassiveEffect по типу.</summary>
public static class PassiveEffectFactory
{
    /// <summary>
    /// Each call builds a new effect instance. An effect type missing from this switch throws
    /// ArgumentOutOfRangeException instead of returning null.
    /// </summary>
    public static IPassiveEffect Create(PassiveSkillData data) => data.effectType switch
    {
        PassiveEffectType.DamageBoost => new DamageBoostPassive(data),
        PassiveEffectType.DefenceBoost => new DefenceBoostPassive(data),
        PassiveEffectType.StaminaBoost => new StaminaBoostPassive(data),
        PassiveEffectType.StaminaRegenBoost => new StaminaRegenBoostPassive(data),
        PassiveEffectType.HPBoost => new HPBoostPassive(data),
        PassiveEffectType.StaminaCostReduce => new StaminaCostReducePassive(data),
        PassiveEffectType.Thorns => new ThornsPassive(data),
        PassiveEffectType.Vampirism => new VampirismPassive(data),
        PassiveEffectType.Rage => new RagePassive(data),
        PassiveEffectType.LastStand => new LastStandPassive(data),
        PassiveEffectType.Momentum => new MomentumPassive(data),
        PassiveEffectType.RegenOnRoundEnd => new RegenOnRoundEndPassive(data),
        PassiveEffectType.Berserk => new BerserkPassive(data),
        PassiveEffectType.Assassin => new AssassinPassive(data),
        PassiveEffectType.Execution => new ExecutionPassive(data),
        PassiveEffectType.Adrenaline => new AdrenalinePassive(data),
        _ => throw new ArgumentOutOfRangeException()
    };
}
