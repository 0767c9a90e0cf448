/*
 * Holds one owner's active battle effects and folds them into modifiers. Defence bonuses add up,
 * while damage and stamina-regen factors multiply; an empty list gives 0, 1 and 1.
 */
using System.Collections.Generic;

public class BattleEffectHandler
{
    private readonly List<BattleEffect> _effects = new();

    public void Add(BattleEffect effect) => _effects.Add(effect);

    /// <summary>
    /// Only Round-scoped effects count down here. An effect created with 2 rounds survives one Tick
    /// and is removed on the second, while one with 1 or 0 rounds goes on the first.
    /// </summary>
    public void Tick() =>
        _effects.RemoveAll(e => e.Scope == BattleEffectScope.Round && !e.Tick());

    public void TickStep() =>
        _effects.RemoveAll(e => e.Scope == BattleEffectScope.Step && !e.Tick());

    public void Clear() => _effects.Clear();

    public int GetBonusDefence()
    {
        int total = 0;
        foreach (var e in _effects)
            if (e.Type == BattleEffectType.BonusArmor) total += (int)e.Value;
        return total;
    }

    // Множитель входящего урона: 1.5 = +50%, 0.5 = -50%
    public float GetDamageAmplify()
    {
        float mult = 1f;
        foreach (var e in _effects)
            if (e.Type == BattleEffectType.DamageAmplify) mult *= e.Value;
        return mult;
    }

    // Делитель реген стамины: 2 = реген в 2 раза медленнее
    public float GetStaminaRegenDivisor()
    {
        float div = 1f;
        foreach (var e in _effects)
            if (e.Type == BattleEffectType.StaminaRegenDebuff) div *= e.Value;
        return div;
    }

    public bool HasAny() => _effects.Count > 0;
}
