/*
 * A persistent component that runs work on Unity's main thread. Any thread appends actions with
 * AddLast under a lock, and Update drains them in FIFO order each frame. GetInstance creates a
 * GameObject, which Unity allows only on the main thread, so it must first be called there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FriendGraph
{
    /// <summary>
    /// Work handed over from the web socket threads, run in order on the main thread each frame.
    /// </summary>
    internal class QueueForMainThread : MonoBehaviour
    {
        private static QueueForMainThread _instance;
        private readonly LinkedList<Action> _queue = new LinkedList<Action>();

        public static QueueForMainThread GetInstance()
        {
            if (_instance == null)
            {
                GameObject host = new GameObject(nameof(QueueForMainThread));
                // Keeps the queue alive across scene loads, so work already queued is not lost.
                DontDestroyOnLoad(host);
                _instance = host.AddComponent<QueueForMainThread>();
            }
            return _instance;
        }

        public void AddLast(Action action)
        {
            lock (_queue)
            {
                _queue.AddLast(action);
            }
        }

        public void AddLast(Error.ErrorNotificationQueue notification)
        {
            AddLast(notification.Notify);
        }

        private void Update()
        {
            while (true)
            {
                Action action;
                // The lock is held only while dequeuing, and the action runs outside it. An action
                // that enqueues more work cannot deadlock, and that work runs in this same frame
                // because the loop continues until the queue is empty.
                lock (_queue)
                {
                    if (_queue.Count == 0)
                    {
                        return;
                    }
                    action = _queue.First.Value;
                    _queue.RemoveFirst();
                }
                // If an action throws, Update exits and the remaining actions wait for the next
                // frame.
                action();
            }
        }
    }
}
