/*
 * Lets an await on a task be abandoned when a token is cancelled. A completion source, completed
 * by the token's callback, races the task; if the source wins, OperationCanceledException is
 * thrown while the task itself keeps running. The generic overload reuses this wait and then
 * returns the task's result.
 */
using System.Threading;
using System.Threading.Tasks;
using System;
using JetBrains.Annotations;


namespace Valsafen
{
    [UsedImplicitly]
    public static class TaskExtensions
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "ImplicitlyCapturedClosure")]
        public static async Task WithCancellation(
            [NotNull] this Task task, CancellationToken cancellationToken)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            // Disposing the registration on exit means a later cancellation no longer touches the
            // completion source.
            await using (cancellationToken.Register(o => ((TaskCompletionSource<bool>)o).TrySetResult(true), tcs))
            {
                var completedTask = await Task.WhenAny(task, tcs.Task);
                if (!ReferenceEquals(task, completedTask))
                {
                    // operation was cancelled
                    throw new OperationCanceledException(cancellationToken);
                }
            }

            // The task has finished here, so awaiting it rethrows its exception or cancellation.
            await task;
        }

        
        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "ImplicitlyCapturedClosure")]
        public static async Task<T> WithCancellation<[UsedImplicitly]T>(
            this Task<T> task, CancellationToken cancellationToken)
        {
            await ((Task)task).WithCancellation(cancellationToken);
            return await task;
        }

        
    }
}
