using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Сидит на объекте с Animator. Боевые клипы в конце вызывают Animation Event
/// OnAnimationComplete — по нему снимается «занятость» и запускается следующий
/// отложенный триггер (реакции: Hit, Death и т.п.).
/// </summary>
public class BattleAnimationSignal : MonoBehaviour
{
    private Animator _animator;
    private readonly Queue<string> _queue = new Queue<string>();

    public bool IsBusy { get; private set; }

    private void Awake() => _animator = GetComponent<Animator>();

    /// <summary>Началась основная анимация действия — ждём её конца.</summary>
    public void MarkBusy() => IsBusy = true;

    /// <summary>Запускает триггер сразу или, если идёт анимация действия, после неё.</summary>
    public void PlayQueued(string trigger)
    {
        if (IsBusy) _queue.Enqueue(trigger);
        else        _animator.SetTrigger(trigger);
    }

    /// <summary>Animation Event в конце каждого боевого клипа.</summary>
    public void OnAnimationComplete()
    {
        IsBusy = false;
        if (_queue.Count > 0)
            _animator.SetTrigger(_queue.Dequeue());
    }

    /// <summary>Ждёт конца анимации действия (или таймаута).</summary>
    public async UniTask WaitForCompleteAsync(float timeout, CancellationToken token = default)
    {
        float elapsed = 0f;
        while (IsBusy && elapsed < timeout)
        {
            elapsed += Time.deltaTime;
            await UniTask.Yield(PlayerLoopTiming.Update, token);
        }
    }

    /// <summary>Ждёт, пока доиграет всё, включая очередь (или таймаута).</summary>
    public async UniTask WaitUntilIdleAsync(float timeout, CancellationToken token = default)
    {
        float elapsed = 0f;
        while ((IsBusy || _queue.Count > 0) && elapsed < timeout)
        {
            elapsed += Time.deltaTime;
            await UniTask.Yield(PlayerLoopTiming.Update, token);
        }
    }
}
