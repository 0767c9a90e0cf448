using UnityEngine;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;

public class BattleEntity : MonoBehaviour
{
    // StatsModifier создаётся в field initializer — гарантированно до OnEnable/UI
    public StatsModifier StatsModifier { get; } = new StatsModifier();

    [Header("Weapon")]
    public WeaponData weapon;
    [System.NonSerialized]
    public int currentHP;
    [System.NonSerialized]
    public int currentStamina;
    [Header("Skill Loadout")]
    public SkillLoadout skillLoadout = new SkillLoadout();

    public BattleEffectHandler Effects { get; } = new BattleEffectHandler();

    protected Animator _animator;
    private BattleAnimationSignal _animSignal;
    private PassiveSkillHandler _passiveHandler;
    private BattleEventBus _bus;
    private BattleUI _battleUI;

    // ─── Виртуальные базовые значения (переопределяются в PlayerBattleEntity) ──

    /// <summary>Базовое макс. HP — для игрока берётся из мета-стата.</summary>
    public virtual int BaseMaxHP          => weapon ? weapon.maxHP          : 100;
    /// <summary>Базовое макс. стамина — для игрока перебивается из профиля.</summary>
    public virtual int BaseMaxStamina     => weapon ? weapon.maxStamina     : 100;
    /// <summary>Базовый реген стамины — для игрока перебивается из профиля.</summary>
    public virtual int BaseStaminaRegen   => weapon ? weapon.staminaRegen   : 25;
    /// <summary>Базовый урон оружия — для игрока перебивается из профиля.</summary>
    public virtual int BaseWeaponDamage   => weapon ? weapon.weaponDamage   : 20;
    /// <summary>Базовая защита — для игрока берётся из мета-статов.</summary>
    public virtual int BaseDefence        => weapon ? weapon.defence         : 0;

    // ─── Эффективные характеристики (базовое значение + бонус из StatsModifier) ──

    public int EffectiveDefence      => BaseDefence                      + StatsModifier.bonusDefence;
    public int EffectiveMaxHP        => BaseMaxHP                        + StatsModifier.bonusMaxHP;
    public int EffectiveMaxStamina   => BaseMaxStamina                   + StatsModifier.bonusMaxStamina;
    public int EffectiveStaminaRegen => BaseStaminaRegen                 + StatsModifier.bonusStaminaRegen;
    /// <summary>
    /// Unlike the effective stats, this value gets no StatsModifier bonus and defaults to 10
    /// without a weapon.
    /// </summary>
    public int BonusStaminaRegenBase => weapon ? weapon.bonusStaminaRegen : 10;
    public int EffectiveWeaponDamage => BaseWeaponDamage                 + StatsModifier.bonusDamage;

    /// <summary>
    /// Актуальный пул карт в бой.
    /// Оружие: карта × count. Пассивы не в пуле — они вставляются в очередь отдельно.
    /// </summary>
    public List<CardData> CardPool
    {
        get
        {
            // A new list is built on every read, so callers may change it freely. A card entry
            // with count zero or less adds nothing.
            var pool = new List<CardData>();
            // Карты из оружия
            if (weapon)
                foreach (var entry in weapon.cardEntries)
                    for (int i = 0; i < entry.count; i++)
                        pool.Add(entry.cardData);

            // Активные скиллы
            pool.AddRange(skillLoadout.GetActiveCards());

            return pool;
        }
    }

    public bool IsAlive => currentHP > 0;

    // ─── Публичные аксессоры ────────────────────────────────────────────────

    public Animator GetAnimator()                  => _animator;
    public BattleAnimationSignal GetAnimationSignal() => _animSignal;
    
    // ─── Init / Cleanup ─────────────────────────────────────────────────────
    protected virtual void Awake()
    {
        _animator = GetComponentInChildren<Animator>();
        // The signal is created on the Animator's object when missing, so it is null only when no
        // child Animator exists.
        _animSignal = _animator != null
            ? _animator.TryGetComponent(out BattleAnimationSignal signal)
              ? signal : _animator.gameObject.AddComponent<BattleAnimationSignal>()
            : null;
        // The handler is always present after Awake, so Initialize and Cleanup can call it without
        // a null check.
        _passiveHandler = TryGetComponent(out PassiveSkillHandler handler)
                       ? handler : gameObject.AddComponent<PassiveSkillHandler>();

        // Awake sets base values only. Initialize later replaces them with effective maximums that
        // include modifiers.
        currentHP = BaseMaxHP;
        currentStamina = BaseMaxStamina;
    }

    public virtual void Initialize(BattleEventBus bus)
    {
        _bus = bus;

        // Обнуляем значения — OnHealthChanged / OnStaminaChanged уже вызваны в
        // PlayerBattleEntity.Awake() с запасным значением BaseMaxHP (100).
        // Без обнуления HealthBarView получит Get*(100,100), потеряет кэш и
        // проигнорирует последующий правильный вызов с реальным HP.
        currentHP      = 0;
        currentStamina = 0;
        Effects.Clear();
        // StatsModifier здесь не сбрасываем — модификаторы, выданные до начала боя,
        // должны сохраниться.
        _passiveHandler.Initialize(this, bus, skillLoadout.GetPassives());

        // These are set after the passive handler is initialized, so modifiers applied there count
        // toward the starting maximums.
        currentHP      = EffectiveMaxHP;
        currentStamina = EffectiveMaxStamina;

        OnHealthChanged();
        OnStaminaChanged();
    }

    /// <summary>
    /// Ограничивает HP и стамину текущими эффективными максимумами.
    /// Вызывается после изменения модификаторов — значения не превышают новый лимит.
    /// </summary>
    public void ApplyStatsModifier()
    {
        // This only lowers current values. Raising a maximum does not refill HP or stamina.
        currentHP      = Mathf.Min(currentHP,      EffectiveMaxHP);
        currentStamina = Mathf.Min(currentStamina, EffectiveMaxStamina);
    }

    public void Cleanup() => _passiveHandler.Cleanup();

    // ─── Боевые действия ────────────────────────────────────────────────────

    public void TakeDamage(int rawAmount, BattleEntity source = null)
    {
        // rawAmount = чистый урон, без защиты и без множителей карт.
        // 1. Защита → 2. множитель цели (Effects) → итоговое число в StatsModifier.ApplyDamageReceived.
        int defence     = EffectiveDefence + Effects.GetBonusDefence();
        float effectMul = Effects.GetDamageAmplify();
        // Mathf.RoundToInt rounds halves to even. For example, 15 × 1.5 = 22.5 becomes 22, while
        // 25 × 1.5 = 37.5 becomes 38.
        int afterEffect = Mathf.RoundToInt(rawAmount * effectMul);
        int finalDamage = StatsModifier.ApplyDamageReceived(afterEffect, defence);
        // HP never drops below zero, so IsAlive turns false exactly at zero.
        currentHP = Mathf.Max(0, currentHP - finalDamage);
        OnHealthChanged();

        // Events are skipped until Initialize supplies a bus.
        _bus?.Raise(new DamagedEvent { Target = this, Source = source, Amount = finalDamage });

        // For example, 25 / 100 = 0.25 raises LowHPEvent. It is raised on every hit that leaves HP
        // at or below 30%, including the lethal one.
        float pct = (float)currentHP / EffectiveMaxHP;
        if (pct <= 0.30f)
            _bus?.Raise(new LowHPEvent { Entity = this, HPPercent = pct });

        // A kill is reported only when the attacker is known.
        if (!IsAlive && source != null)
            _bus?.Raise(new KillEvent { Killer = source, Victim = this });
    }

    public void Heal(int amount)
    {
        currentHP = Mathf.Min(EffectiveMaxHP, currentHP + amount);
        OnHealthChanged();
    }

    public void SpendStamina(int baseCost)
    {
        int cost = StatsModifier.ApplyStaminaCost(baseCost);
        // With too little stamina, nothing is spent and no UI update happens. The caller is not
        // told.
        if (currentStamina < cost) return;
        currentStamina -= cost;
        OnStaminaChanged();
    }

    public void RegenStamina()
    {
        float div    = Effects.GetStaminaRegenDivisor();
        // For example, regen 25 with divisor 2 gives 12.5, which rounds to 12. The result is at
        // least 1, however large the divisor.
        int baseRegen = Mathf.Max(1, Mathf.RoundToInt(EffectiveStaminaRegen / div));
        currentStamina = Mathf.Min(EffectiveMaxStamina, currentStamina + baseRegen);
        OnStaminaChanged();
    }

    public void PlayAnimation(string trigger)
    {
        if (_animator == null || string.IsNullOrEmpty(trigger)) return;
        // The signal is marked busy before the trigger fires.
        _animSignal?.MarkBusy();
        _animator.SetTrigger(trigger);
    }

    /// <summary>
    /// Воспроизводит реактивную анимацию (парирование, HitReact и т.д.) МИНУЯ MarkBusy.
    /// Если есть BattleAnimationSignal — триггер ставится в его очередь,
    /// иначе выставляется на аниматоре сразу.
    /// </summary>
    public void PlayReactiveAnimation(string trigger)
    {
        if (string.IsNullOrEmpty(trigger)) return;
        if (_animSignal != null)  { _animSignal.PlayQueued(trigger); return; }
        _animator?.SetTrigger(trigger);
    }

    public void RaiseCardUsed(CardData card, int step)
        => _bus?.Raise(new CardUsedEvent { User = this, Card = card, Step = step });

    /// <summary>
    /// Принудительно обновляет UI HP бара.
    /// Вызывать после применения/снятия статусов, меняющих EffectiveMaxHP.
    /// </summary>
    public void NotifyHealthChanged() => OnHealthChanged();

    /// <summary>Принудительно обновляет UI стамины после прямого изменения currentStamina.</summary>
    public void NotifyStaminaChanged() => OnStaminaChanged();

    // ─── UI ─────────────────────────────────────────────────────────────────

    public void SetBattleUI(BattleUI ui) => _battleUI = ui;
    protected BattleUI GetBattleUI() => _battleUI;

    /// <summary>
    /// Subclasses override these to update UI. The base class does nothing.
    /// </summary>
    protected virtual void OnHealthChanged()  { }
    protected virtual void OnStaminaChanged() { }
}
