/*
 * Builds and wires the passive effects for one battle entity. Initialize rebuilds the effect list,
 * lets each effect write into the owner's freshly reset stat modifier, applies the stats, and only
 * then subscribes the effects to battle events.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Подключается на Player и Enemy. Инициализируется из SkillData навыков.
/// </summary>
public class PassiveSkillHandler : MonoBehaviour
{
    private BattleEntity _owner;
    private readonly List<IPassiveEffect> _effects = new List<IPassiveEffect>();
    private readonly SubscriptionBag _cd = new SubscriptionBag();

    public void Initialize(BattleEntity owner, BattleEventBus bus,
        IEnumerable<PassiveSkillData> skills)
    {
        _owner = owner;
        // Disposing old subscriptions first means a repeated Initialize replaces the previous
        // effects rather than stacking a second set of handlers.
        _cd.Clear();
        _effects.Clear();

        foreach (var data in skills)
        {
            if (data == null) continue;
            _effects.Add(data.CreateEffect());
        }

        owner.StatsModifier.Reset();
        foreach (var e in _effects)
            e.Initialize(owner, owner.StatsModifier);

        owner.ApplyStatsModifier();

        foreach (var e in _effects)
            e.Subscribe(owner, bus, _cd);
    }

    public void Cleanup()
    {
        _cd.Clear();
        _effects.Clear();
    }

    private void OnDestroy() => _cd.Dispose();
}
