// Stand-in for Cysharp UniTask (Cysharp.Threading.Tasks.UniTask): a task-like struct over System.Threading.Tasks.Task.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly partial struct UniTask
    {
        private readonly Task task;

        public UniTask(Task task)
        {
            this.task = task;
        }

        public Task AsTask()
        {
            return task ?? Task.CompletedTask;
        }

        public TaskAwaiter GetAwaiter()
        {
            return AsTask().GetAwaiter();
        }

        public static UniTask<T> FromResult<T>(T value)
        {
            return new UniTask<T>(Task.FromResult(value));
        }

        public static UniTask Create(Func<UniTask> factory)
        {
            return factory();
        }

        /// <summary>Lets the caller continue on a later turn (the next frame when a main-thread context is installed).</summary>
        public static UniTask Yield()
        {
            return new UniTask(YieldAsync());
        }

        private static async Task YieldAsync()
        {
            await Task.Yield();
        }

        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, CancellationToken cancellationToken = default)
        {
            return new UniTask(Task.Delay(millisecondsDelay, cancellationToken));
        }

        /// <summary>Completes once the predicate holds, checking it every turn as UniTask checks it every frame.</summary>
        public static UniTask WaitUntil(Func<bool> predicate, CancellationToken cancellationToken = default)
        {
            return new UniTask(WaitUntilAsync(predicate, cancellationToken));
        }

        private static async Task WaitUntilAsync(Func<bool> predicate, CancellationToken cancellationToken)
        {
            while (!predicate())
            {
                cancellationToken.ThrowIfCancellationRequested();
                await Task.Delay(1, cancellationToken);
            }
        }

        /// <summary>Runs the task without awaiting it; a failure is logged as UniTask reports unobserved exceptions.</summary>
        public void Forget()
        {
            AsTask().ContinueWith(t => UnityEngine.Debug.LogException(t.Exception.InnerException), TaskContinuationOptions.OnlyOnFaulted);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        private readonly Task<T> task;

        public UniTask(Task<T> task)
        {
            this.task = task;
        }

        public Task<T> AsTask()
        {
            return task ?? Task.FromResult(default(T));
        }

        public TaskAwaiter<T> GetAwaiter()
        {
            return AsTask().GetAwaiter();
        }

        /// <summary>A coroutine that waits for the task and hands its result on.</summary>
        public System.Collections.IEnumerator ToCoroutine(Action<T> resultHandler = null)
        {
            Task<T> running = AsTask();
            while (!running.IsCompleted)
            {
                yield return null;
            }
            resultHandler?.Invoke(running.Result);
        }
    }
}
