// Stand-in for Cysharp UniTask's UnityAsyncExtensions: awaiting Unity AsyncOperations (web requests, loads) as UniTasks.
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public static class UnityAsyncExtensions
    {
        /// <summary>Completes when the operation is done (its completed event).</summary>
        public static UniTask ToUniTask(this AsyncOperation asyncOperation)
        {
            TaskCompletionSource<bool> done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            asyncOperation.completed += _ => done.TrySetResult(true);
            return new UniTask(done.Task);
        }

        public static System.Runtime.CompilerServices.TaskAwaiter GetAwaiter(this AsyncOperation asyncOperation)
        {
            return asyncOperation.ToUniTask().GetAwaiter();
        }
    }
}
