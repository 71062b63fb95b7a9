using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace Valsafen
{
    /// <summary>
    /// Runs functions queued from any thread (finalizers, worker tasks) on the main thread, from the player loop.
    /// </summary>
    public class MainThreadFunctionCallbacks
    {
        private readonly ConcurrentQueue<Action> _queue = new ConcurrentQueue<Action>();

        public void QueueMainThreadFunctionCall(Action function)
        {
            _queue.Enqueue(function);
        }

        public void Update()
        {
            while (_queue.TryDequeue(out Action function))
            {
                try
                {
                    function();
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
            }
        }
    }
}
