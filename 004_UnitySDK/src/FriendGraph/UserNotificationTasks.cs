/*
 * Uses the same dispatch as the friend and chat notifications but keys it on
 * WSUserNotificationCode. Status is the only entry: it is parsed into
 * UserOnlineStatusNotificationEventArgs and sent to OnUserOnlineStatusUpdate.
 */
using System;
using System.Collections.Generic;
using FriendGraph.Model;

namespace FriendGraph
{
    /// <summary>
    /// Notifications of kind UserNotification (WSUserNotificationCode): the current user's own online status.
    /// </summary>
    internal class UserNotificationTasks : INotificationTasksBase
    {
        private readonly Dictionary<WSUserNotificationCode, NotificationDelegate> _tasks = new Dictionary<WSUserNotificationCode, NotificationDelegate>();

        public UserNotificationTasks()
        {
            _tasks.Add(WSUserNotificationCode.Status, (session, data) =>
                NotificationTasks.Notify<IUserOnlineStatusUpdateDelegate, UserOnlineStatusNotificationEventArgs>(data, (d, args) => d.OnUserOnlineStatusUpdate(session, args)));
        }

        /// <summary>
        /// Any code other than Status misses the table, so the shared Run throws a response error.
        /// </summary>
        public void DoTask(FriendGraphSession session, IConvertible code, string dataStr)
        {
            NotificationTasks.Run(_tasks, session, code, dataStr);
        }
    }
}
