/*
 * Runs a timed series of reconnect attempts as a coroutine hosted on the target, which is cast to
 * MonoBehaviour and so must be one. StartReconnect cancels any running series first, so every
 * series restarts at attempt 1. Nothing checks whether an attempt worked, so the series ends only
 * through StopReconnect or after maxReconnectCount attempts.
 */
using System.Collections;
using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// Retries a lost connection: up to maxReconnectCount times, one every reconnectInterval ms of game time, until stopped.
    /// Runs on the target's MonoBehaviour.
    /// </summary>
    public class ReconnectHandler
    {
        private readonly IReconnect target;
        private readonly int maxReconnectCount;
        private readonly int reconnectInterval;
        private Coroutine reconnecting;

        public ReconnectHandler(IReconnect target, int maxReconnectCount, int reconnectInterval)
        {
            this.target = target;
            this.maxReconnectCount = maxReconnectCount;
            this.reconnectInterval = reconnectInterval;
        }

        public void StartReconnect()
        {
            StopReconnect();
            reconnecting = ((MonoBehaviour)target).StartCoroutine(Reconnecting());
        }

        public void StopReconnect()
        {
            if (reconnecting != null)
            {
                ((MonoBehaviour)target).StopCoroutine(reconnecting);
                reconnecting = null;
            }
        }

        private IEnumerator Reconnecting()
        {
            // With maxReconnectCount 0 or less, no attempt runs; attempts are reported to the
            // target as 1 up to the maximum.
            for (int retryCount = 1; retryCount <= maxReconnectCount; retryCount++)
            {
                // The wait comes before each attempt and runs on scaled game time, so an interval
                // of 2000 gives 2 s.
                yield return new WaitForSeconds(reconnectInterval / 1000f);
                Debug.Log("[ReconnectHandler][Reconnecting] retry " + retryCount);
                target.NotifyReconnectProgress(retryCount);
                target.Reconnect();
            }
            reconnecting = null;
        }
    }
}
