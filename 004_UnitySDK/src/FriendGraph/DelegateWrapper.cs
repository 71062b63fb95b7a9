using System;

namespace FriendGraph
{
    /// <summary>
    /// Calls FriendGraphManager's registered listeners of a type on the main thread.
    /// </summary>
    internal class DelegateWrapper
    {
        public void Invoke<T>(Action<T> action) where T : IDelegateListener
        {
            QueueForMainThread.GetInstance().AddLast(() => Singleton<FriendGraphManager>.Instance.InvorkDelegate(action));
        }
    }
}
