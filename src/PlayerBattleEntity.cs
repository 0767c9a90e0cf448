/*
 * Player side of a battle: it adds weapon-upgrade bonuses to base stats, carries HP across
 * battles, deals a shuffled hand of up to five cards, and lets the player pick up to three within
 * the stamina they have. Hand, selection and readiness are pushed to listeners through subjects
 * and CanConfirm. Ending a selection early earns bonus stamina regen, which is spent at the next
 * regen.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using R3;
using TMPro;
using UnityEngine;

public class PlayerBattleEntity : BattleEntity
{
    public const int HandSize = 5;
    public const int SelectionSize = 3;

    /// <summary>
    /// Stays false only until the first Initialize or RestoreHP; after that, Initialize keeps the
    /// carried-over HP instead of what base.Initialize leaves.
    /// </summary>
    private bool _hasBattleInitialized;

    /// <summary>
    /// Set by RecalculateBonusRegen, added once by RegenStaminaWithBonus, and zeroed by that regen,
    /// DrawHand and Initialize.
    /// </summary>
    public int PendingBonusRegen { get; private set; }

    // Бонусы от улучшений оружия (добавляются к базовым статам)
    public override int BaseMaxHP => base.BaseMaxHP + (WeaponUpgradeTracker.Instance?.BonusMaxHP ?? 0);
    /// <summary>
    /// Like BaseMaxHP above, each base stat adds the matching upgrade bonus, or 0 when no tracker
    /// instance exists.
    /// </summary>
    public override int BaseMaxStamina => base.BaseMaxStamina + (WeaponUpgradeTracker.Instance?.BonusMaxStamina ?? 0);
    public override int BaseStaminaRegen => base.BaseStaminaRegen + (WeaponUpgradeTracker.Instance?.BonusStaminaRegen ?? 0);
    public override int BaseWeaponDamage => base.BaseWeaponDamage + (WeaponUpgradeTracker.Instance?.BonusDamage ?? 0);
    public override int BaseDefence => base.BaseDefence + (WeaponUpgradeTracker.Instance?.BonusDefence ?? 0);

    public List<CardInstance> currentHand { get; private set; } = new List<CardInstance>();
    public List<CardInstance> selectedCards { get; private set; } = new List<CardInstance>();

    public readonly Subject<List<CardInstance>> HandChanged = new Subject<List<CardInstance>>();
    public readonly Subject<List<CardInstance>> SelectionChanged = new Subject<List<CardInstance>>();
    public readonly ReactiveValue<bool> CanConfirm = new ReactiveValue<bool>(false);

    /// <summary>
    /// Scratch copy of the card pool that DrawHand shuffles, so the pool itself is never reordered.
    /// </summary>
    private readonly List<CardData> _drawBuffer = new List<CardData>();

    public static PlayerBattleEntity Instance { get; private set; }

    protected override void Awake()
    {
        // Assigned before base.Awake; if several players awaken, the last one wins.
        Instance = this;
        base.Awake();
    }
    private void OnDestroy()
    {
        if (Instance == this) Instance = null;
        CanConfirm.Dispose();
    }

    public override void Initialize(BattleEventBus bus)
    {
        // Read before base.Initialize so later battles restore it, clamped to the current max: 80
        // HP with a max now 70 becomes 70.
        var preservedHP = currentHP;
        base.Initialize(bus);

        if (_hasBattleInitialized)
        {
            currentHP = Mathf.Clamp(preservedHP, 0, EffectiveMaxHP);
            OnHealthChanged();
        }

        _hasBattleInitialized = true;
        PendingBonusRegen = 0;
    }

    // HP из сохранения: первый бой после загрузки начинается с него, а не с полного
    public void RestoreHP(int hp)
    {
        currentHP = hp;
        // Marks HP as carried over, so the next Initialize clamps and keeps this value instead of
        // replacing it.
        _hasBattleInitialized = true;
    }

    protected override void OnHealthChanged()
    {
        GetBattleUI()?.UpdatePlayerHP(currentHP, EffectiveMaxHP);
    }

    protected override void OnStaminaChanged()
    {
        GetBattleUI()?.UpdatePlayerStamina(currentStamina, EffectiveMaxStamina);
    }

    public void DrawHand()
    {
        currentHand.Clear();
        selectedCards.Clear();
        PendingBonusRegen = 0;

        var pool = CardPool;
        if (pool.Count == 0) return;

        _drawBuffer.Clear();
        _drawBuffer.AddRange(pool);
        // Fisher–Yates shuffle: the integer Random.Range excludes its max, so j falls in 0..i and
        // every order is equally likely.
        for (int i = _drawBuffer.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            (_drawBuffer[i], _drawBuffer[j]) = (_drawBuffer[j], _drawBuffer[i]);
        }

        // A pool of 7 cards deals 5; a pool of 3 deals all 3. Each CardInstance gets its hand
        // index.
        int count = Mathf.Min(HandSize, _drawBuffer.Count);
        for (int i = 0; i < count; i++)
            currentHand.Add(new CardInstance(_drawBuffer[i], i));

        HandChanged.OnNext(currentHand);
        SelectionChanged.OnNext(selectedCards);
        RecalculateAndNotify();
    }

    public bool TrySelectCard(CardInstance instance)
    {
        if (selectedCards.Contains(instance)) return false;
        if (selectedCards.Count >= SelectionSize) return false;
        if (!currentHand.Contains(instance)) return false;

        // Costs go through the stat modifier. For example, with stamina 10 and 6 already
        // committed, a card costing 5 fails because 10 − 6 − 5 = −1.
        int cost = StatsModifier.ApplyStaminaCost(instance.Data.staminaCost);
        if (currentStamina - SelectedStaminaCost() - cost < 0) return false;

        selectedCards.Add(instance);
        SelectionChanged.OnNext(selectedCards);
        RecalculateAndNotify();
        return true;
    }

    public void DeselectCard(CardInstance instance)
    {
        if (!selectedCards.Remove(instance)) return;
        SelectionChanged.OnNext(selectedCards);
        RecalculateAndNotify();
    }

    public bool IsReadyToConfirm()
    {
        // Ready when at least one card is picked and either the selection is full or no remaining
        // card is affordable.
        if (selectedCards.Count == 0) return false;
        if (selectedCards.Count == SelectionSize) return true;
        return !CanSelectAnyMore();
    }

    public void RegenStaminaWithBonus()
    {
        float divisor = Effects.GetStaminaRegenDivisor();
        int totalRegen = EffectiveStaminaRegen + PendingBonusRegen;
        // Example: regen 3 plus bonus 4 with divisor 2 gives RoundToInt(3.5) = 4. The result is at
        // least 1 and capped at max stamina.
        int regen = Mathf.Max(1, Mathf.RoundToInt(totalRegen / divisor));
        currentStamina = Mathf.Min(EffectiveMaxStamina, currentStamina + regen);
        PendingBonusRegen = 0;
        OnStaminaChanged();
    }

    public int SelectedStaminaCost()
    {
        int total = 0;
        for (int i = 0; i < selectedCards.Count; i++)
            total += StatsModifier.ApplyStaminaCost(selectedCards[i].Data.staminaCost);
        return total;
    }

    private bool CanSelectAnyMore()
    {
        if (selectedCards.Count >= SelectionSize) return false;
        // Returns true as soon as any unselected hand card fits the stamina left after the current
        // picks.
        int spent = SelectedStaminaCost();
        for (int i = 0; i < currentHand.Count; i++)
        {
            var card = currentHand[i];
            if (selectedCards.Contains(card)) continue;
            int cost = StatsModifier.ApplyStaminaCost(card.Data.staminaCost);
            if (currentStamina - spent - cost >= 0) return true;
        }
        return false;
    }

    private void RecalculateAndNotify()
    {
        RecalculateBonusRegen();
        var ready = IsReadyToConfirm();
        Debug.Log($"[Selection] selected={selectedCards.Count} " +
                  $"canConfirm={ready} bonusRegen={PendingBonusRegen}");
        // ReactiveValue notifies subscribers only when readiness actually changes.
        CanConfirm.Value = ready;
    }

    private void RecalculateBonusRegen()
    {
        // The bonus applies only when the player stopped short because nothing else is affordable:
        // 1 card earns twice BonusStaminaRegenBase, 2 cards earn it once, and 0 cards earn
        // nothing.
        if (CanSelectAnyMore() || selectedCards.Count == SelectionSize)
        {
            PendingBonusRegen = 0;
            return;
        }
        PendingBonusRegen = selectedCards.Count switch
        {
            1 => BonusStaminaRegenBase * 2,
            2 => BonusStaminaRegenBase,
            _ => 0
        };
    }

    public bool IsSelectionComplete() => selectedCards.Count == SelectionSize;

    public CardData GetCardForStep(int step)
    {
        // A step past the selection yields null, which RoundResolver treats as no action for that
        // side.
        if (step >= selectedCards.Count) return null;
        return selectedCards[step].Data;
    }
}
