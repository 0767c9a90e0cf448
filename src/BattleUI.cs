/*
 * Shows the battle screen: stat bars and numbers, round and phase labels, per-step card slots, the
 * hand view, the confirm button and the result panel. BindPlayer wires the player's hand,
 * selection and can-confirm streams into one subscription bag. Rebinding clears that bag, and so
 * does ResetForNewBattle, which means BindPlayer must run again after a reset. Selection updates
 * fill the step slots and keep the list the confirm animation plays. A confirm press plays that
 * animation, waits confirmResolveDelay, then tells BattleManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using R3;
using Cysharp.Threading.Tasks;
using VContainer;

public class BattleUI : MonoBehaviour
{
    [Header("HP / Stamina")]
    public Slider playerHPBar;
    public Slider playerStaminaBar;
    public Slider enemyHPBar;
    public Slider enemyStaminaBar;

    [Header("HP / Stamina Text")]
    public TextMeshProUGUI playerHPText;
    public TextMeshProUGUI playerStaminaText;
    public TextMeshProUGUI enemyHPText;
    public TextMeshProUGUI enemyStaminaText;

    [Header("Round info")]
    public TextMeshProUGUI roundLabel;
    public TextMeshProUGUI phaseLabel;
    public CardStepSlot[] stepSlots;

    [Header("Card Hand")]
    public CardHandView cardHandView;
    public Button       confirmButton;
    public Button       inventoryButton;

    [Header("Confirm Animation")]
    [SerializeField] private float confirmResolveDelay = 0.27f;

    [Header("Result")]
    public GameObject       resultPanel;
    public TextMeshProUGUI  resultLabel;

    private readonly SubscriptionBag _cd = new SubscriptionBag();
    private BattleInventoryPanel _inventoryPanel;
    private List<CardInstance>   _lastSelectedCards = new();
    /// <summary>
    /// Set while a confirm is waiting out its delay, so repeated clicks do not start a second
    /// confirm.
    /// </summary>
    private bool                 _confirmInProgress;

    [Inject]
    private void Construct(BattleInventoryPanel inventoryPanel)
    {
        _inventoryPanel = inventoryPanel;
        if (inventoryButton != null && _inventoryPanel != null)
            inventoryButton.onClick.AddListener(_inventoryPanel.Toggle);
    }

    // ── Unity ──────────────────────────────────────────────────────────────

    private void Awake()
    {
        resultPanel.SetActive(false);
        confirmButton.onClick.AddListener(OnConfirmPressed);
        // Сразу заблокируем confirm до старта боя
        confirmButton.interactable = false;
    }

    // ── Public ─────────────────────────────────────────────────────────────

    public void BindPlayer(PlayerBattleEntity player)
    {
        // Drops the previous player's subscriptions first, so a rebind never leaves two sources
        // driving the same widgets.
        _cd.Clear();

        _inventoryPanel?.Populate(player);

        player.HandChanged.Subscribe(hand => cardHandView.ShowHand(hand))
              .AddTo(_cd);

        player.SelectionChanged
              .Subscribe(selected => OnSelectionChanged(selected))
              .AddTo(_cd);

        // The button follows every CanConfirm value, so a true that arrives mid-confirm can
        // re-enable it; _confirmInProgress is what stops the second press then.
        player.CanConfirm
              .Subscribe(canConfirm =>
              {
                  confirmButton.interactable = canConfirm;
                  Debug.Log($"[BattleUI] confirmButton.interactable = {canConfirm}");
              })
              .AddTo(_cd);
    }

    public void UpdatePlayerHP(int cur, int max)      => SetStatDisplay(playerHPBar,     playerHPText,     cur, max);
    public void UpdatePlayerStamina(int cur, int max) => SetStatDisplay(playerStaminaBar, playerStaminaText, cur, max);
    public void UpdateEnemyHP(int cur, int max)       => SetStatDisplay(enemyHPBar,      enemyHPText,      cur, max);
    public void UpdateEnemyStamina(int cur, int max)  => SetStatDisplay(enemyStaminaBar, enemyStaminaText, cur, max);

    private void SetSlider(Slider s, int cur, int max)
    {
        if (s == null) return;
        s.maxValue = max;
        s.value    = cur;
    }

    /// <summary>
    /// Clamps before display: a max of -5 becomes 0 and forces current to 0, and cur 120 with max
    /// 100 shows 100; the label shows only the clamped current value.
    /// </summary>
    private void SetStatDisplay(Slider slider, TextMeshProUGUI label, int cur, int max)
    {
        int safeMax = Mathf.Max(max, 0);
        int safeCur = Mathf.Clamp(cur, 0, safeMax);
        SetSlider(slider, safeCur, safeMax);
        if (label) label.SetText("{0}", safeCur);
    }

    public void ShowRoundNumber(int n)
    {
        if (roundLabel) roundLabel.text = $"Раунд {n}";
    }

    public void SetPhase(BattlePhase phase)
    {
        if (phaseLabel)
            phaseLabel.text = phase == BattlePhase.PlayerSelection
                ? "Выберите 3 карты"
                : "Разрешение...";

        // Взаимодействие с картами — только во время выбора
        cardHandView.SetInteractable(phase == BattlePhase.PlayerSelection);

        // Confirm появляется только в фазе выбора
        confirmButton.gameObject.SetActive(phase == BattlePhase.PlayerSelection);
    }

    /// <summary>RoundResolver вызывает это, чтобы подсветить текущий слот шага.</summary>
    public void HighlightStep(int step)
    {
        // Lights only the slot whose index equals step; a step outside the array, such as -1,
        // turns every highlight off.
        for (int i = 0; i < stepSlots.Length; i++)
            stepSlots[i]?.SetActive(i == step);
    }

    /// <summary>RoundResolver вызывает после применения эффекта карты — карта исчезает из руки.</summary>
    public void PlayStepCard(int step) => cardHandView.PlayStepCard(step);

    // ── Private ────────────────────────────────────────────────────────────

    private void OnSelectionChanged(List<CardInstance> selected)
    {
        // Copies the list so the cards later passed to the confirm animation stay the same if the
        // emitted list is modified afterwards.
        _lastSelectedCards = new List<CardInstance>(selected);
        for (int i = 0; i < stepSlots.Length; i++)
            stepSlots[i]?.ShowCard(i < selected.Count ? selected[i].Data : null);
    }

    private void OnConfirmPressed()
    {
        if (_confirmInProgress) return;
        ConfirmAfterAnimationAsync().Forget();
    }

    private async UniTaskVoid ConfirmAfterAnimationAsync()
    {
        _confirmInProgress = true;
        confirmButton.interactable = false;

        cardHandView.PlayConfirmAnimation(_lastSelectedCards);

        if (confirmResolveDelay > 0f)
            await UniTask.Delay((int)(confirmResolveDelay * 1000));

        // If no BattleManager instance exists the confirm is dropped, but the flag is still
        // cleared so the next press works.
        BattleManager.Instance?.OnPlayerConfirmed();
        _confirmInProgress = false;
    }

    public void ShowResult(bool playerWon)
    {
        resultPanel.SetActive(true);
        if (resultLabel)
            resultLabel.text = playerWon ? "Победа!" : "Поражение";
    }

    public void ResetForNewBattle()
    {
        // Clearing here leaves hand, selection and confirm updates unbound until BindPlayer runs
        // again; confirm stays disabled until CanConfirm next emits true.
        _cd.Clear();
        _confirmInProgress = false;
        resultPanel.SetActive(false);
        confirmButton.interactable = false;
        _inventoryPanel?.Close();
    }
}

/// <summary>
/// Serializable so the slots can be set up as an array in the inspector; ShowCard with null clears
/// the slot.
/// </summary>
[System.Serializable]
public class CardStepSlot
{
    public Image           cardIcon;
    public TextMeshProUGUI cardNameLabel;
    public GameObject      highlightObject;

    public void ShowCard(CardData data)
    {
        if (cardIcon)       cardIcon.sprite = data?.icon;
        if (cardNameLabel)  cardNameLabel.text = data?.cardName ?? "";
    }

    public void SetActive(bool isActive)
    {
        if (highlightObject) highlightObject.SetActive(isActive);
    }
}
