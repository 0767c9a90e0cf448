using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Ожидает завершения текущей анимации на Animator.
/// Двухфазный подход: сначала дождаться входа в нужный стейт,
/// затем подождать пока normalizedTime достигнет 1 (анимация доиграет).
/// Таймаут защищает от зависания, если стейт так и не был достигнут.
/// </summary>
public static class AnimatorAwaiter
{
    public static async UniTask WaitForState(
        Animator animator,
        string stateName,
        float timeout = 3f,
        CancellationToken token = default)
    {
        if (animator == null || string.IsNullOrEmpty(stateName)) return;

        float elapsed = 0f;

        // Фаза 1: ждём нужный стейт
        while (!animator.GetCurrentAnimatorStateInfo(0).IsName(stateName))
        {
            if (token.IsCancellationRequested) return;
            elapsed += Time.deltaTime;
            if (elapsed >= timeout) return;
            await UniTask.Yield(PlayerLoopTiming.Update, token);
        }

        // Фаза 2: ждём пока анимация доиграет
        while (animator.GetCurrentAnimatorStateInfo(0).IsName(stateName)
               && animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            if (token.IsCancellationRequested) return;
            elapsed += Time.deltaTime;
            if (elapsed >= timeout) return;
            await UniTask.Yield(PlayerLoopTiming.Update, token);
        }
    }
}
