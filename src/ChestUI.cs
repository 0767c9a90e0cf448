/*
 * Shows a chest reward screen. It filters the offered skills down to the ones the player lacks,
 * disables the player controller and frees the cursor, fades the panel in, then picks a random
 * skill and waits for the card animation before enabling the buttons. Take equips the skill and
 * fades out, restoring the controller and the locked cursor. Replace drops the current skill from
 * the pool and rolls again. The open, re-roll and close sequences share one
 * CancellationTokenSource, which is cancelled and replaced before each new sequence starts.
 */
using System.Collections;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI сундука: анимация появления карты навыка, кнопки "Взять" / "Взять другой навык",
/// показ/скрытие контекстных надписей. Карточка навыка запускается после fadeIn фона.
/// </summary>
public class ChestUI : MonoBehaviour
{
    [Header("Refs")]
    public CanvasGroup canvasGroup;
    public ChestSkillCardView cardView;
    public Button takeButton;
    public Button replaceButton;
    public TextMeshProUGUI noMoreLabel;
    public TextMeshProUGUI noSlotsLabel;

    [Header("Fade")]
    public float fadeDuration = 0.25f;

    public static ChestUI Instance { get; private set; }

    private PlayerBattleEntity _player;
    private SkillData _currentSkill;
    /// <summary>
    /// This is a working copy: Open strips owned skills from it and OnReplace removes rejected
    /// ones.
    /// </summary>
    private List<SkillData> _pool = new List<SkillData>();

    private System.Threading.CancellationTokenSource _seqCts;

    /// <summary>
    /// Hides the panel until Open runs and registers the button listeners once.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        gameObject.SetActive(false);

        takeButton?.onClick.AddListener(OnTake);
        replaceButton?.onClick.AddListener(OnReplace);
    }

    private void OnDestroy()
    {
        if (Instance == this) Instance = null;
        CancelSeq();
    }

    // -----------------------------------------------------------------------
    // Публичный API
    // -----------------------------------------------------------------------

    /// <summary>
    /// Открывает UI с загадочного вопроса: какой навык выпадет в сундуке.
    /// Фон плавно появляется, карта выезжает снизу-назад и bounce-ом становится видимой.
    /// </summary>
    public void Open(PlayerBattleEntity player, List<SkillData> possibleSkills)
    {
        _player = player;
        // Copying keeps the removals below from altering the caller's list.
        _pool = new List<SkillData>(possibleSkills);

        // Убираем навыки, которые уже есть у игрока
        foreach (var owned in player.skillLoadout.GetAll())
            _pool.Remove(owned);

        // With nothing to offer, this returns before input is disabled or anything is shown, so
        // play continues untouched.
        if (_pool.Count == 0)
        {
            Debug.Log("[ChestUI] Нет новых навыков для выдачи — все уже есть у игрока.");
            return;
        }

        // Отключаем ввод игрока
        var ctrl = ThirdPersonController.Instance;
        if (ctrl) ctrl.enabled = false;

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        // Показываем объект, но делаем невидимым для анимации
        gameObject.SetActive(true);
        if (canvasGroup) canvasGroup.alpha = 0f;

        if (noMoreLabel) noMoreLabel.gameObject.SetActive(false);
        if (noSlotsLabel) noSlotsLabel.gameObject.SetActive(false);
        if (cardView) cardView.gameObject.SetActive(false);
        // The buttons stay disabled until the card animation finishes.
        if (takeButton) takeButton.interactable = false;
        if (replaceButton) replaceButton.interactable = false;

        // Cancels any still-running sequence, such as a close fade, before the open sequence
        // starts.
        CancelSeq();
        _seqCts = new System.Threading.CancellationTokenSource();
        OpenSequenceAsync(_seqCts.Token).Forget();
    }

    private async UniTaskVoid OpenSequenceAsync(System.Threading.CancellationToken token)
    {
        // Сначала плавно показываем фон
        await UIAnimUtils.FadeCanvasGroup(canvasGroup, 0f, 1f, fadeDuration, token);
        // Stops here if another sequence replaced this one during the fade.
        if (token.IsCancellationRequested) return;

        // Потом выбираем навык и показываем карточку
        await PickAndShowCardAsync(token);
    }

    private async UniTask PickAndShowCardAsync(System.Threading.CancellationToken token)
    {
        if (_pool.Count == 0) return;

        // The int overload excludes the maximum, so the index falls in [0, Count).
        int rndIdx = Random.Range(0, _pool.Count);
        _currentSkill = _pool[rndIdx];

        // For example, a pool of one shows noMoreLabel and leaves Replace disabled, and zero free
        // slots shows noSlotsLabel and leaves Take disabled.
        bool hasFreeSlot = _player.skillLoadout.FreeSlots > 0;
        bool hasAlternatives = _pool.Count > 1;

        // Показываем/скрываем надписи до анимации
        if (noMoreLabel) noMoreLabel.gameObject.SetActive(!hasAlternatives);
        if (noSlotsLabel) noSlotsLabel.gameObject.SetActive(!hasFreeSlot);

        // Карточка скрыта — показываем и запускаем анимацию
        if (cardView)
        {
            cardView.gameObject.SetActive(true);
            // Bridges the coroutine to UniTask with a polled flag. Cancelling the token ends the
            // wait but does not stop the coroutine.
            bool animDone = false;
            StartCoroutine(WrapCardAnim(() => animDone = true));
            await UniTask.WaitUntil(() => animDone, cancellationToken: token);
        }

        // On cancellation the buttons are left as they are for the sequence that took over.
        if (token.IsCancellationRequested) return;

        // Кнопки появляются после завершения анимации
        if (takeButton) takeButton.interactable = hasFreeSlot;
        if (replaceButton) replaceButton.interactable = hasAlternatives;
    }

    private IEnumerator WrapCardAnim(System.Action onDone)
    {
        yield return cardView.ShowAndWait(_currentSkill);
        onDone?.Invoke();
    }

    // -----------------------------------------------------------------------
    // Кнопки
    // -----------------------------------------------------------------------

    private void OnTake()
    {
        // A negative return is treated as no free slot.
        int slot = _player.skillLoadout.Equip(_currentSkill);
        if (slot >= 0)
        {
            Close();
            return;
        }

        // Нет свободного слота
        Debug.LogWarning("[ChestUI] Нет свободных слотов для навыка.");
        if (takeButton) takeButton.interactable = false;
        if (noSlotsLabel) noSlotsLabel.gameObject.SetActive(true);
    }

    private void OnReplace()
    {
        // Removing the rejected skill makes the next roll pick a different one. Each Replace
        // shrinks the pool until one skill remains and Replace is disabled.
        _pool.Remove(_currentSkill);
        _currentSkill = null;

        if (takeButton) takeButton.interactable = false;
        if (replaceButton) replaceButton.interactable = false;

        // The card is hidden here; ShowAndWait resets its start pose when it is shown again.
        if (cardView) cardView.gameObject.SetActive(false);

        CancelSeq();
        _seqCts = new System.Threading.CancellationTokenSource();
        PickAndShowCardAsync(_seqCts.Token).Forget();
    }

    // -----------------------------------------------------------------------
    // Закрытие
    // -----------------------------------------------------------------------

    private void Close()
    {
        CancelSeq();
        _seqCts = new System.Threading.CancellationTokenSource();
        CloseSequenceAsync(_seqCts.Token).Forget();
    }

    /// <summary>
    /// The panel is deactivated and input restored only after the fade completes. If the fade is
    /// cancelled, the object stays active and the controller stays disabled.
    /// </summary>
    private async UniTaskVoid CloseSequenceAsync(System.Threading.CancellationToken token)
    {
        await UIAnimUtils.FadeCanvasGroup(canvasGroup, 1f, 0f, fadeDuration, token);
        if (token.IsCancellationRequested) return;

        gameObject.SetActive(false);

        var ctrl = ThirdPersonController.Instance;
        if (ctrl) ctrl.enabled = true;

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    /// <summary>
    /// Cancel comes before Dispose so pending awaits see the cancellation. Clearing the field makes
    /// repeated calls harmless.
    /// </summary>
    private void CancelSeq()
    {
        _seqCts?.Cancel();
        _seqCts?.Dispose();
        _seqCts = null;
    }
}
