using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HotbarAnimator : MonoBehaviour
{
    [SerializeField] private float slideDistance = 60f;
    [SerializeField] private float duration = 0.45f;
    [SerializeField] private float staggerDelay = 0.08f;

    private Coroutine _activeAnimation;

    public void PlayDealAnimation(System.Collections.Generic.List<CardView> cards)
    {
        // StopAllCoroutines also stops the card coroutines of the previous deal, leaving those
        // cards wherever they were.
        if (_activeAnimation != null)
            StopAllCoroutines();

        _activeAnimation = StartCoroutine(AnimateCards(cards));
    }

    private IEnumerator AnimateCards(System.Collections.Generic.List<CardView> cards)
    {
        // Включаем Layout, чтобы получить корректные позиции
        var layout = GetComponent<LayoutGroup>();
        if (layout != null) layout.enabled = true;

        // Waiting until frame end gives the enabled layout time to place the cards before their
        // positions are read.
        yield return new WaitForEndOfFrame();

        // Запоминаем целевые позиции до включения анимации
        var rects = new RectTransform[cards.Count];
        var targetPositions = new Vector2[cards.Count];
        for (int i = 0; i < cards.Count; i++)
        {
            rects[i] = cards[i].GetComponent<RectTransform>();
            targetPositions[i] = rects[i].anchoredPosition;

            // Сообщаем карточке, где её истинная позиция.
            cards[i].SetBasePosition(targetPositions[i]);
        }

        // Выключаем лайаут перед анимацией, чтобы не затирал позиции
        if (layout != null) layout.enabled = false;

        // Прячем все карты и начинаем анимацию со смещением
        foreach (var rt in rects)
        {
            var group = GetOrAddCanvasGroup(rt);
            group.alpha = 0f;

            // Each card starts slideDistance below its target, 60 units by default.
            rt.anchoredPosition = rt.anchoredPosition + Vector2.down * slideDistance;
        }

        // Запускаем анимацию с эффектом каскада
        for (int i = 0; i < rects.Length; i++)
        {
            StartCoroutine(AnimateSingleCard(rects[i], targetPositions[i]));
            // Card i starts i * staggerDelay later, so with 5 cards the last one starts after 0.32
            // s.
            yield return new WaitForSeconds(staggerDelay);
        }
    }

    private IEnumerator AnimateSingleCard(RectTransform rt, Vector2 targetPos)
    {
        var group = GetOrAddCanvasGroup(rt);
        var startPos = rt.anchoredPosition;
        float elapsed = 0f;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / duration);

            // EaseOutBack для легкого "отскока" при полете
            float easeT = EaseOutBack(t);

            // LerpUnclamped keeps the overshoot from the easing. Alpha reaches 1 at 30% of
            // duration, which is 0.135 s of the default 0.45 s.
            rt.anchoredPosition = Vector2.LerpUnclamped(startPos, targetPos, easeT);

            // Плавное появление первые 30% времени
            group.alpha = Mathf.Clamp01(t / 0.3f);

            yield return null;
        }

        // Финальные точные значения
        rt.anchoredPosition = targetPos;
        group.alpha = 1f;
    }

    private static CanvasGroup GetOrAddCanvasGroup(RectTransform rt)
    {
        return rt.TryGetComponent<CanvasGroup>(out var existing) ? existing : rt.gameObject.AddComponent<CanvasGroup>();
    }

    /// <summary>
    /// Returns 0 at t = 0 and 1 at t = 1, rising above 1 in between, for example about 1.047 at t =
    /// 0.8.
    /// </summary>
    private static float EaseOutBack(float t)
    {
        // Легкий перелет сверх цели с возвратом
        float s = 2.70158f * Mathf.Pow(t - 1, 3) + 1.70158f * Mathf.Pow(t - 1, 2);
        return 1f + s;
    }
}
