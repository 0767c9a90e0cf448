// Stand-in for UniTask's async method builders (Cysharp.Threading.Tasks.CompilerServices in the real package).
using System;
using System.Runtime.CompilerServices;

namespace Cysharp.Threading.Tasks
{
    public struct AsyncUniTaskMethodBuilder
    {
        UniTaskCompletionSource source;   // made at the first real await, or on a synchronous exception
        Action moveNext;

        public static AsyncUniTaskMethodBuilder Create() => default;
        public UniTask Task => source == null ? default : source.Task;

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine =>
            stateMachine.MoveNext();
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }
        public void SetResult() => source?.TrySetResult();
        public void SetException(Exception exception) =>
            (source ??= new UniTaskCompletionSource()).TrySetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            source ??= new UniTaskCompletionSource();
            awaiter.OnCompleted(StateMachineBox<TStateMachine>.Get(ref moveNext, ref stateMachine));
        }

        /// <summary>
        /// This forwards to the awaiter's OnCompleted, whereas UniTask's own builder calls the
        /// awaiter's UnsafeOnCompleted here.
        /// </summary>
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine =>
            AwaitOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct AsyncUniTaskVoidMethodBuilder
    {
        Action moveNext;

        public static AsyncUniTaskVoidMethodBuilder Create() => default;
        public UniTaskVoid Task => default;

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine =>
            stateMachine.MoveNext();
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }
        public void SetResult() { }
        public void SetException(Exception exception)
        {
            if (!(exception is OperationCanceledException)) UnityEngine.Debug.LogException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine =>
            awaiter.OnCompleted(StateMachineBox<TStateMachine>.Get(ref moveNext, ref stateMachine));

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine =>
            AwaitOnCompleted(ref awaiter, ref stateMachine);
    }

    // Moves the state machine to the heap once; its MoveNext is the continuation of every await.
    internal sealed class StateMachineBox<TStateMachine> where TStateMachine : IAsyncStateMachine
    {
        TStateMachine machine;

        // moveNext is the builder's field inside the state machine: set before the copy so the boxed copy has it.
        internal static Action Get(ref Action moveNext, ref TStateMachine stateMachine)
        {
            if (moveNext != null) return moveNext;
            var box = new StateMachineBox<TStateMachine>();
            moveNext = box.Run;
            box.machine = stateMachine;
            return moveNext;
        }

        void Run() => machine.MoveNext();
    }
}
