// Stand-in for UniTask (Cysharp.Threading.Tasks): UniTask, UniTaskVoid and PlayerLoopTiming, single-threaded on the Unity stand-in's frames.
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Cysharp.Threading.Tasks
{
    public enum PlayerLoopTiming { Update }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        readonly UniTaskCompletionSource source;   // null: completed successfully

        internal UniTask(UniTaskCompletionSource source) { this.source = source; }

        public static UniTask CompletedTask => default;

        public Awaiter GetAwaiter() => new Awaiter(source);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly UniTaskCompletionSource source;
            internal Awaiter(UniTaskCompletionSource source) { this.source = source; }
            public bool IsCompleted => source == null || source.IsCompleted;
            public void GetResult() => source?.GetResult();
            public void OnCompleted(Action continuation)
            {
                if (source == null) continuation();
                else source.OnCompleted(continuation);
            }
            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }

        // Resumes in the next frame's UniTask phase.
        public static UniTask Yield(PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default) =>
            UniTaskLoop.Add(null, cancellationToken);

        // Game time, counted in frames of 1/60 s: due when frames * 1/60 >= ms / 1000.
        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false,
            PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            int start = UnityEngine.Time.frameCount;
            long ms = Math.Max(0, millisecondsDelay);
            return UniTaskLoop.Add(() => (long)(UnityEngine.Time.frameCount - start) * 1000 >= ms * 60, cancellationToken);
        }

        // The predicate is checked once a frame, from the next frame on.
        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default) =>
            UniTaskLoop.Add(predicate ?? throw new ArgumentNullException(nameof(predicate)), cancellationToken);

        // Completes when all have; the first failure or cancellation ends it at once.
        public static UniTask WhenAll(params UniTask[] tasks)
        {
            var all = new UniTaskCompletionSource();
            int left = tasks.Length + 1;
            void One(UniTaskCompletionSource s)
            {
                if (s?.Error != null) all.TrySetException(s.Error);
                else if (--left == 0) all.TrySetResult();
            }
            foreach (var t in tasks)
            {
                var s = t.source;
                if (s == null) One(null);
                else s.OnCompleted(() => One(s));
            }
            One(null);
            return all.Task;
        }

        // Cancelled when the token fires first, else completes as this task does.
        public UniTask AttachExternalCancellation(CancellationToken cancellationToken)
        {
            if (!cancellationToken.CanBeCanceled) return this;
            if (cancellationToken.IsCancellationRequested)
            {
                var c = new UniTaskCompletionSource();
                c.TrySetCanceled(cancellationToken);
                return c.Task;
            }
            if (source == null || source.IsCompleted) return this;
            var result = new UniTaskCompletionSource();
            var inner = source;
            var reg = cancellationToken.Register(() => result.TrySetCanceled(cancellationToken));
            inner.OnCompleted(() => { reg.Dispose(); result.TrySetFrom(inner); });
            return result.Task;
        }

        // Runs on without being awaited: cancellation is quiet, other exceptions go to Debug.LogException.
        public void Forget()
        {
            var s = source;
            if (s == null) return;
            s.OnCompleted(() =>
            {
                var e = s.Error;
                if (e != null && !(e is OperationCanceledException)) UnityEngine.Debug.LogException(e);
            });
        }
    }

    // `async UniTaskVoid` runs at once and behaves like Forget.
    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
    }
}
