using System;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Cysharp.Threading.Tasks;

/// <summary>
/// Лёгкие UI-анимации с помощью Cysharp UniTask (без DOTween, без лишних зависимостей).
/// Каждый метод возвращает UniTask, который можно await-ить.
/// </summary>
public static class UIAnimUtils
{
    public static async UniTask FadeCanvasGroup(CanvasGroup cg, float from, float to, float dur, CancellationToken token = default)
    {
        if (cg == null) return;
        cg.alpha = from;
        float elapsed = 0f;
        while (elapsed < dur)
        {
            if (token.IsCancellationRequested) break;
            elapsed += Time.deltaTime;
            cg.alpha = Mathf.Lerp(from, to, Mathf.Clamp01(elapsed / dur));
            await UniTask.Yield(PlayerLoopTiming.Update, token);
        }
        cg.alpha = to;
    }
}
