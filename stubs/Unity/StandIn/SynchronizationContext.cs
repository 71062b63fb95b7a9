// Stand-in for Unity's UnitySynchronizationContext: await continuations from scripts resume in the next frame.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine.StandIn
{
    internal sealed partial class StandInSynchronizationContext : SynchronizationContext
    {
        private readonly Queue<KeyValuePair<SendOrPostCallback, object>> m_Queue = new Queue<KeyValuePair<SendOrPostCallback, object>>();

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (m_Queue) m_Queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread.ManagedThreadId == Player.MainThreadId)
            {
                d(state);
                return;
            }
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        public bool HasPending
        {
            get { lock (m_Queue) return m_Queue.Count > 0; }
        }

        /// <summary>Runs what was queued before this call (work queued meanwhile waits for the next frame).</summary>
        public void RunPending()
        {
            KeyValuePair<SendOrPostCallback, object>[] work;
            lock (m_Queue)
            {
                if (m_Queue.Count == 0) return;
                work = m_Queue.ToArray();
                m_Queue.Clear();
            }
            foreach (KeyValuePair<SendOrPostCallback, object> item in work)
            {
                try
                {
                    item.Key(item.Value);
                }
                catch (Exception e)
                {
                    Player.ReportException(e);
                }
            }
        }

        public void Clear()
        {
            lock (m_Queue) m_Queue.Clear();
        }
    }
}
