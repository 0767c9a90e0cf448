/*
 * A sliding side panel that lists the player's skill cards. Populate rebuilds the cards from the
 * player's loadout. Open, Close and Toggle flip an open flag at once and start a horizontal slide,
 * and each new slide cancels the previous one so they never overlap. The object is active only
 * while open or closing: Open activates it before sliding in, and Close deactivates it only after
 * the slide out finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;

public class BattleInventoryPanel : MonoBehaviour
{
    [Header("Animation")]
    public RectTransform panel;
    [Tooltip("X позиция когда панель открыта")]
    public float visibleX;
    [Tooltip("X позиция когда панель скрыта (левее экрана)")]
    public float hiddenX = -400f;
    public float slideDuration = 0.3f;

    [Header("Skill Cards")]
    public Transform      skillContainer;
    public GameObject     skillCardPrefab;

    [Header("Close on click")]
    [Tooltip("Прозрачная кнопка поверх остального UI для закрытия по клику на панель")]
    public Button panelClickBlocker;

    private bool _isOpen;
    private CancellationTokenSource _slideCts;
    private readonly List<GameObject> _skillCards = new();

    private void Awake()
    {
        // The panel starts off-screen and inactive, so the first Open slides it in from hiddenX.
        if (panel) panel.anchoredPosition = new Vector2(hiddenX, panel.anchoredPosition.y);
        if (panelClickBlocker) panelClickBlocker.onClick.AddListener(Toggle);
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        _slideCts?.Cancel();
        _slideCts?.Dispose();
    }

    // ─── Public ───────────────────────────────────────────────────────────────

    public void Populate(PlayerBattleEntity player)
    {
        PopulateSkills(player);
    }

    // ─── Skills ───────────────────────────────────────────────────────────────

    private void PopulateSkills(PlayerBattleEntity player)
    {
        // Clear old
        foreach (var c in _skillCards) Destroy(c);
        // Destroy takes effect at the end of the frame, but the list is cleared now so the next
        // Populate works only with the new cards.
        _skillCards.Clear();

        // Instantiate cards
        foreach (var skill in player.skillLoadout.GetAll())
        {
            var go = Instantiate(skillCardPrefab, skillContainer);
            var view = go.GetComponent<InventorySkillCardView>();
            view?.Initialize(skill);
            _skillCards.Add(go);
        }
    }

    // ─── Animation ────────────────────────────────────────────────────────────
    public void Toggle()
    {
        if (_isOpen) Close();
        else         Open();
    }

    public void Open()
    {
        if (_isOpen) return;
        _isOpen = true;
        gameObject.SetActive(true);
        Slide(visibleX);
    }

    public void Close()
    {
        if (!_isOpen) return;
        _isOpen = false;
        // Deactivation happens in a completion callback. If Open interrupts this slide, the
        // cancelled slide skips the callback and the panel stays active.
        Slide(hiddenX, () => gameObject.SetActive(false));
    }

    private void Slide(float targetX, System.Action onComplete = null)
    {
        _slideCts?.Cancel();
        _slideCts?.Dispose();
        _slideCts = new CancellationTokenSource();
        SlideAsync(targetX, onComplete, _slideCts.Token).Forget();
    }

    private async UniTaskVoid SlideAsync(float targetX, System.Action onComplete, CancellationToken token)
    {
        // The start is read from the current position, so a reversed slide continues from wherever
        // the cancelled one left the panel.
        float startX  = panel.anchoredPosition.x;
        float elapsed = 0f;

        while (elapsed < slideDuration && !token.IsCancellationRequested)
        {
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / slideDuration);
            float x = Mathf.Lerp(startX, targetX, EaseOutCubic(t));
            panel.anchoredPosition = new Vector2(x, panel.anchoredPosition.y);
            await UniTask.Yield(PlayerLoopTiming.Update, token);
        }

        if (!token.IsCancellationRequested)
        {
            panel.anchoredPosition = new Vector2(targetX, panel.anchoredPosition.y);
            onComplete?.Invoke();
        }
    }

    /// <summary>
    /// Gives a fast start and a slow finish: t = 0.5 covers 1 − 0.5³ = 0.875 of the distance.
    /// </summary>
    private static float EaseOutCubic(float t) => 1f - Mathf.Pow(1f - t, 3f);
}
