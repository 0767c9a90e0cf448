/*
 * Fills a skill card with a SkillData's icon, name and active/passive category, copies the same
 * text into an attached tooltip trigger if one exists, then plays a three-phase entrance: rise
 * with fade-in, a small bounce, and a settle. The card's anchored position on first use is cached
 * as its resting point, and every phase moves relative to it. Callers either fire and forget
 * through Show, which restarts any running animation, or yield on ShowAndWait to learn when the
 * card has settled.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using InheritanceTooltipTrigger = UI.GameOverview.InheritanceTooltipTrigger;

/// <summary>
/// Анимирует появление карты навыка в сундуке: выезд из-за сундука и лёгкий bounce.
/// </summary>
public class ChestSkillCardView : MonoBehaviour
{
    [Header("UI")]
    public Image icon;
    public TextMeshProUGUI skillNameText;
    public TextMeshProUGUI categoryText;
    /// <summary>CanvasGroup на этом же объекте — используется для fade-анимации.</summary>
    public CanvasGroup cardCanvasGroup;

    [Header("Rise Animation")]
    [Tooltip("Начальное смещение вниз от финальной позиции (px), положительное значение")]
    public float startOffsetY = 300f;
    [Tooltip("Начальный масштаб карты (0–1)")]
    public float startScale = 0.4f;
    [Tooltip("Начальный наклон назад по оси X (градусы)")]
    public float startTiltX = -50f;
    [Tooltip("Длительность фазы выезда (с)")]
    public float fallDuration = 0.4f;

    private RectTransform _rect;
    private Vector2 _finalPos;
    private bool _initialized;
    private Coroutine _animCoroutine;

    /// <summary>
    /// Reads the resting position only on the first call, so a card shown again while it is
    /// displaced mid-animation does not adopt that displaced spot as its new rest point.
    /// </summary>
    private void EnsureInitialized()
    {
        if (_initialized) return;
        _rect = GetComponent<RectTransform>();
        _finalPos = _rect.anchoredPosition;
        _initialized = true;
    }

    /// <summary>
    /// Устанавливает контент и запускает анимацию. Останавливает предыдущую анимацию, если она идёт.
    /// </summary>
    public void Show(SkillData skill)
    {
        // Stopping the old coroutine keeps two loops from writing the same transform in one frame.
        if (_animCoroutine != null)
            StopCoroutine(_animCoroutine);
        _animCoroutine = StartCoroutine(ShowAndWait(skill));
    }

    /// <summary>Устанавливает контент и ожидает завершения анимации.</summary>
    public IEnumerator ShowAndWait(SkillData skill)
    {
        // This must run before DropAnimation, which reads _rect and _finalPos.
        EnsureInitialized();

        if (icon) icon.sprite = skill.icon;
        if (skillNameText) skillNameText.text = skill.skillName;
        if (categoryText)
            categoryText.text = skill.IsActive ? "Активный" : "Пассивный";

        var tooltip = GetComponent<InheritanceTooltipTrigger>();
        if (tooltip != null)
        {
            tooltip.SkillName = skill.skillName;
            tooltip.Category = skill.IsActive ? "Активный" : "Пассивный";
            tooltip.Description = skill.description;
        }

        // Unity nests a yielded IEnumerator, so ShowAndWait completes only when all three phases
        // have finished.
        yield return DropAnimation();
    }

    private IEnumerator DropAnimation()
    {
        // Стартовое состояние — за сундуком, смещена вниз и назад
        _rect.anchoredPosition = _finalPos + new Vector2(0f, -startOffsetY);
        _rect.localScale      = Vector3.one * startScale;
        _rect.localEulerAngles = new Vector3(startTiltX, 0f, 0f);
        if (cardCanvasGroup) cardCanvasGroup.alpha = 0f;

        // --- Фаза 1: выезд вверх с fade-in ---
        float elapsed = 0f;

        // Position eases with EaseOutQuad while scale, tilt and alpha are linear in t. For
        // example, at t=0.5, tOut=0.75, so with the defaults the card is 75px below rest, at scale
        // 0.7, tilt -25° and alpha 0.5. A zero fallDuration skips the phase.
        while (elapsed < fallDuration)
        {
            elapsed += Time.deltaTime;
            // Clamp01 holds t at 1 when the last frame's deltaTime overshoots the duration.
            float t = Mathf.Clamp01(elapsed / fallDuration);
            float tOut = 1f - (1f - t) * (1f - t); // EaseOutQuad

            _rect.anchoredPosition = Vector2.Lerp(_finalPos + new Vector2(0f, -startOffsetY), _finalPos, tOut);
            _rect.localScale      = Vector3.Lerp(Vector3.one * startScale, Vector3.one, t);
            _rect.localEulerAngles = new Vector3(
                Mathf.Lerp(startTiltX, 0f, t), 0f, 0f);
            if (cardCanvasGroup) cardCanvasGroup.alpha = t;

            yield return null;
        }

        // --- Фаза 2: больший bounce — вверх 12px, затухание до 6px ---
        const float bounceDuration   = 0.13f;
        const float bounceUpAmt      = 12f;
        const float bounceDampedAmt  = 6f;

        elapsed = 0f;

        while (elapsed < bounceDuration)
        {
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / bounceDuration);

            float bounceY;
            // The first half rises from 0 to 12px and the second half sinks from 12 to 6px. For
            // example, at t=0.75, bounceY = Lerp(12, 6, 0.5) = 9.
            if (t < 0.5f)
                bounceY = Mathf.Lerp(0f, bounceUpAmt, t * 2f);
            else
                bounceY = Mathf.Lerp(bounceUpAmt, bounceDampedAmt, (t - 0.5f) * 2f);

            _rect.anchoredPosition = _finalPos + new Vector2(0f, bounceY);

            yield return null;
        }

        // --- Фаза 3: плавный возврат с EaseOutCubic ---
        const float settleDuration = 0.1f;
        // Starts from the 6px height where the bounce phase ended, so the card does not jump
        // between phases.
        Vector2 bounceFromPos = _finalPos + new Vector2(0f, bounceDampedAmt);

        elapsed = 0f;

        while (elapsed < settleDuration)
        {
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / settleDuration);
            // Example: t=0.5 gives 1 - 0.5³ = 0.875, leaving the card 0.75px above rest.
            float tOut = EaseOutCubic(t);

            _rect.anchoredPosition = Vector2.Lerp(bounceFromPos, _finalPos, tOut);

            yield return null;
        }

        // Snaps to exact rest values whatever the frame timing was.
        _rect.anchoredPosition = _finalPos;
        _rect.localScale = Vector3.one;
        _rect.localEulerAngles = Vector3.zero;
        if (cardCanvasGroup) cardCanvasGroup.alpha = 1f;
    }

    private static float EaseOutCubic(float t) => 1f - Mathf.Pow(1f - t, 3f);
}
