/*
 * Sells healing for currency outside battle at CostPerHP per point. Opening, by R or ToggleFromUI,
 * requires that no battle is running and that HP is below max; it disables the third-person
 * controller, frees the cursor and fades the panel in. Closing fades out, and only then re-enables
 * the controller and locks the cursor. The chosen amount is kept between 1 and the lesser of
 * missing HP and what the currency can buy. Confirm spends the total and heals. Every fade runs
 * under _fadeCts, which is cancelled before a new fade starts.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using VContainer;

/// <summary>
/// Панель лечения. Открывается по R или по кнопке.
/// Стоимость: CostPerHP за 1 HP.
/// </summary>
public class HealShopUI : MonoBehaviour
{
    public const int CostPerHP = 10;

    [Header("Refs")]
    [SerializeField]
    private CanvasGroup panelGroup;
    [SerializeField]
    private TextMeshProUGUI currencyLabel;
    [SerializeField]
    private TextMeshProUGUI hpAmountLabel;
    [SerializeField]
    private TextMeshProUGUI totalCostLabel;
    [SerializeField]
    private Button plusButton;
    [SerializeField]
    private Button minusButton;
    [SerializeField]
    private Button confirmButton;
    [SerializeField]
    private Button closeButton;

    [Header("Fade")]
    [SerializeField]
    private float fadeDuration = 0.2f;

    private BattleManager _battleManager;
    private PlayerBattleEntity _player;
    private ThirdPersonController _controller;

    private int _healAmount;
    private bool _isOpen;
    private CancellationTokenSource _fadeCts;

    /// <summary>
    /// GameSaveManager reads this to let Escape close the shop instead of leaving the scene.
    /// </summary>
    public bool IsPanelOpen() => _isOpen;

    [Inject]
    private void Construct(BattleManager battleManager, PlayerBattleEntity player, ThirdPersonController controller)
    {
        _battleManager = battleManager;
        _player = player;
        _controller = controller;
    }

    private void Awake()
    {
        SetPanelVisible(false);

        plusButton?.onClick.AddListener(OnPlus);
        minusButton?.onClick.AddListener(OnMinus);
        confirmButton?.onClick.AddListener(OnConfirm);
        closeButton?.onClick.AddListener(Close);
    }

    private void Update()
    {
        if (Keyboard.current == null) return;

        // R toggles the panel; Escape only closes it.
        if (Keyboard.current.rKey.wasPressedThisFrame)
        {
            if (_isOpen) Close();
            else TryOpen();
        }

        if (_isOpen && Keyboard.current.escapeKey.wasPressedThisFrame)
            Close();
    }

    /// <summary>Открыть панель лечения или закрыть, если она уже открыта.</summary>
    public void ToggleFromUI()
    {
        if (_isOpen)
            Close();
        else
            TryOpen();
    }

    private void TryOpen()
    {
        if (_battleManager != null && _battleManager.IsBattleActive) return;

        if (_player == null) return;
        // At full HP the panel does not open.
        if (_player.currentHP >= _player.EffectiveMaxHP) return;

        // Starts at 1; RefreshUI then clamps it to what is affordable.
        _healAmount = 1;
        _isOpen = true;

        if (_controller) _controller.enabled = false;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        RefreshUI(_player);
        // Cancels a running fade, such as an unfinished close, so that only the newest fade drives
        // the panel.
        CancelFade();
        _fadeCts = new CancellationTokenSource();
        FadeAsync(0f, 1f, interactive: true, _fadeCts.Token).Forget();
    }

    public void Close()
    {
        if (!_isOpen) return;
        // Cleared before the fade-out, so IsPanelOpen is already false while the panel fades.
        _isOpen = false;

        CancelFade();
        _fadeCts = new CancellationTokenSource();
        CloseSequenceAsync(_fadeCts.Token).Forget();
    }

    private async UniTaskVoid CloseSequenceAsync(CancellationToken token)
    {
        // The controller and cursor are restored only after the fade-out has been awaited.
        await FadeAsync(1f, 0f, interactive: false, token);

        if (_controller) _controller.enabled = true;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    private void CancelFade()
    {
        _fadeCts?.Cancel();
        _fadeCts?.Dispose();
        _fadeCts = null;
    }

    private void OnPlus()
    {
        int maxHeal = GetMaxHeal(_player);
        if (_healAmount < maxHeal)
            _healAmount++;

        RefreshUI(_player);
    }

    private void OnMinus()
    {
        if (_healAmount > 1)
            _healAmount--;

        RefreshUI(_player);
    }

    private void OnConfirm()
    {
        var currency = CurrencyStorage.Instance;
        if (_player == null || currency == null) return;

        // Example: 5 HP costs 50. If Spend refuses, nothing is healed and the panel stays open.
        int totalCost = _healAmount * CostPerHP;
        if (!currency.Spend(totalCost)) return;

        _player.Heal(_healAmount);
        Close();
    }

    private void RefreshUI(PlayerBattleEntity player)
    {
        if (player == null) return;

        int playerCurrency = CurrencyStorage.Instance?.Amount.Value ?? 0;
        int maxHeal = GetMaxHeal(player);

        // Max(1, …) keeps the range valid when maxHeal is 0. Example: 35 currency with 8 HP
        // missing gives maxHeal 3; 9 currency gives 0, so 1 is shown and confirm is disabled.
        _healAmount = Mathf.Clamp(_healAmount, 1, Mathf.Max(1, maxHeal));

        if (currencyLabel) currencyLabel.text = $"Валюта: {playerCurrency}";
        if (hpAmountLabel) hpAmountLabel.text = _healAmount.ToString();
        if (totalCostLabel) totalCostLabel.text = $"Стоимость: {_healAmount * CostPerHP}";

        if (plusButton) plusButton.interactable = _healAmount < maxHeal;
        if (minusButton) minusButton.interactable = _healAmount > 1;
        if (confirmButton) confirmButton.interactable = maxHeal > 0;
    }

    private static int GetMaxHeal(PlayerBattleEntity player)
    {
        int missingHP = player.EffectiveMaxHP - player.currentHP;
        // Integer division rounds down, so 35 currency buys 3 HP.
        int maxByMoney = (CurrencyStorage.Instance?.Amount.Value ?? 0) / CostPerHP;
        return Mathf.Min(missingHP, maxByMoney);
    }

    private void SetPanelVisible(bool visible)
    {
        if (panelGroup == null) return;
        panelGroup.alpha = visible ? 1f : 0f;
        panelGroup.interactable = visible;
        panelGroup.blocksRaycasts = visible;
    }

    private async UniTask FadeAsync(float from, float to, bool interactive, CancellationToken token)
    {
        if (panelGroup == null) return;

        panelGroup.alpha = from;
        // A fade-in is clickable from its start; a fade-out stops input at once.
        panelGroup.interactable = interactive && to > 0f;
        panelGroup.blocksRaycasts = interactive && to > 0f;

        await UIAnimUtils.FadeCanvasGroup(panelGroup, from, to, fadeDuration, token);

        // The final state depends only on the target alpha.
        panelGroup.interactable = to > 0f;
        panelGroup.blocksRaycasts = to > 0f;
    }

    private void OnDestroy()
    {
        CancelFade();
    }
}
