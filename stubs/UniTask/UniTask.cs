// Stand-in for the UniTask package (Cysharp.Threading.Tasks): a small UniTask on System.Threading.Tasks.
// Continuations resume on the frame loop's SynchronizationContext.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// This stub has only Update, while UniTask's PlayerLoopTiming also names other loop points
    /// such as FixedUpdate and LastPostLateUpdate.
    /// </summary>
    public enum PlayerLoopTiming { Update }

    [AsyncMethodBuilder(typeof(UniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        readonly Task task;

        public UniTask(Task task) { this.task = task; }

        public TaskAwaiter GetAwaiter() => task.GetAwaiter();

        /// <summary>Waits the given game time, counted by the frame loop.</summary>
        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update)
            => new UniTask(UniTaskExtensions.RunCoroutine(Wait((float)delayTimeSpan.TotalSeconds)));

        static IEnumerator Wait(float seconds)
        {
            yield return new WaitForSeconds(seconds);
        }
    }

    [AsyncMethodBuilder(typeof(UniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        readonly Task<T> task;

        public UniTask(Task<T> task) { this.task = task; }

        public TaskAwaiter<T> GetAwaiter() => task.GetAwaiter();
    }

    public struct UniTaskMethodBuilder
    {
        AsyncTaskMethodBuilder builder;

        public static UniTaskMethodBuilder Create() => default;
        public UniTask Task => new UniTask(builder.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => builder.SetStateMachine(stateMachine);
        public void SetResult() => builder.SetResult();
        public void SetException(Exception exception) => builder.SetException(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct UniTaskMethodBuilder<T>
    {
        AsyncTaskMethodBuilder<T> builder;

        public static UniTaskMethodBuilder<T> Create() => default;
        public UniTask<T> Task => new UniTask<T>(builder.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => builder.SetStateMachine(stateMachine);
        public void SetResult(T result) => builder.SetResult(result);
        public void SetException(Exception exception) => builder.SetException(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public static class UniTaskExtensions
    {
        /// <summary>Awaiting a coroutine runs it on the frame loop; its exception is rethrown to the awaiter.</summary>
        public static TaskAwaiter GetAwaiter(this IEnumerator coroutine) => RunCoroutine(coroutine).GetAwaiter();

        /// <summary>Completes when the request is done; throws on a connection or HTTP error, the response body in the message.</summary>
        public static async UniTask<UnityWebRequest> ToUniTask(this UnityWebRequestAsyncOperation asyncOperation)
        {
            UnityWebRequest request = asyncOperation.webRequest;
            await request.Completion;
            // A failed request throws a plain Exception in this stub, unlike UniTask, which throws
            // UnityWebRequestException.
            if (request.result != UnityWebRequest.Result.Success)
            {
                throw new Exception(request.error + " " + request.downloadHandler?.text);
            }
            return request;
        }

        internal static Task RunCoroutine(IEnumerator coroutine)
        {
            var done = new TaskCompletionSource<bool>();
            EngineHost.RunCoroutine(Step(coroutine, done));
            return done.Task;
        }

        static IEnumerator Step(IEnumerator coroutine, TaskCompletionSource<bool> done)
        {
            var stack = new Stack<IEnumerator>();
            stack.Push(coroutine);
            while (stack.Count > 0)
            {
                object current;
                try
                {
                    if (!stack.Peek().MoveNext())
                    {
                        stack.Pop();
                        continue;
                    }
                    current = stack.Peek().Current;
                }
                catch (Exception e)
                {
                    done.SetException(e);
                    yield break;
                }
                if (current is IEnumerator nested) stack.Push(nested);
                else yield return current;
            }
            done.SetResult(true);
        }
    }
}
