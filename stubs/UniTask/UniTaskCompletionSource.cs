// Stand-in for UniTask's UniTaskCompletionSource (Cysharp.Threading.Tasks); also the state behind every UniTask.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// TrySetFrom has no counterpart in UniTask's public class; it completes this source with the
    /// other source's stored error, or with success when that source holds none.
    /// </summary>
    public class UniTaskCompletionSource
    {
        bool completed;
        ExceptionDispatchInfo error;   // OperationCanceledException when cancelled
        List<Action> continuations;

        public UniTask Task => new UniTask(this);

        internal bool IsCompleted => completed;
        internal Exception Error => error?.SourceException;

        public bool TrySetResult() => Complete(null);
        public bool TrySetCanceled(CancellationToken cancellationToken = default) =>
            Complete(new OperationCanceledException(cancellationToken));
        public bool TrySetException(Exception exception) => Complete(exception);

        internal bool TrySetFrom(UniTaskCompletionSource other) => Complete(other.Error);

        // Continuations run synchronously, in the order they were added.
        bool Complete(Exception e)
        {
            if (completed) return false;
            completed = true;
            if (e != null) error = ExceptionDispatchInfo.Capture(e);
            var list = continuations;
            continuations = null;
            if (list != null)
                foreach (var c in list)
                {
                    try { c(); }
                    catch (Exception ex) { UnityEngine.Debug.LogException(ex); }
                }
            return true;
        }

        internal void OnCompleted(Action continuation)
        {
            if (completed) continuation();
            else (continuations ??= new List<Action>()).Add(continuation);
        }

        internal void GetResult()
        {
            if (!completed) throw new InvalidOperationException("UniTask is not completed yet.");
            error?.Throw();
        }
    }
}
