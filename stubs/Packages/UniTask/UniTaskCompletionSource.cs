// Stand-in for Cysharp UniTask's UniTaskCompletionSource: a promise over TaskCompletionSource.
using System;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    public class UniTaskCompletionSource
    {
        private readonly TaskCompletionSource<bool> source = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        public UniTask Task => new UniTask(source.Task);

        public bool TrySetResult()
        {
            return source.TrySetResult(true);
        }

        public bool TrySetException(Exception exception)
        {
            return source.TrySetException(exception);
        }

        public bool TrySetCanceled()
        {
            return source.TrySetCanceled();
        }
    }

    public class UniTaskCompletionSource<T>
    {
        private readonly TaskCompletionSource<T> source = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);

        public UniTask<T> Task => new UniTask<T>(source.Task);

        public bool TrySetResult(T result)
        {
            return source.TrySetResult(result);
        }

        public bool TrySetException(Exception exception)
        {
            return source.TrySetException(exception);
        }

        public bool TrySetCanceled()
        {
            return source.TrySetCanceled();
        }
    }
}
