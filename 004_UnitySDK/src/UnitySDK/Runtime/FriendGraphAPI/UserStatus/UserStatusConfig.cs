/*
 * Notification plumbing: typed event args that carry a payload and an Operation, plus internal
 * handlers that work on raw data strings.
 */
using System;
using Cysharp.Threading.Tasks;

namespace FriendGraph
{
    internal interface INotificationTasksBase
    {
        /// <summary>
        /// The code parameter is IConvertible, so any enum value, such as a WSNotificationCode, can
        /// be passed.
        /// </summary>
        void DoTask(FriendGraphSession session, IConvertible code, string dataStr);
    }
    
    public interface ISummary
    {
        string Summary { get; }
    }

    public interface INotificationEventArgs<T> : INotificationEventArgsBase, IOperationNotification
    {
        T EventArgs { get; }
    }

    internal delegate void NotificationDelegate(FriendGraphSession session, string dataStr);
}
