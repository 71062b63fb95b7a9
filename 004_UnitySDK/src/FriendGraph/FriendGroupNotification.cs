/*
 * Dispatches friend-group notifications by WSFriendGroupNotificationCode. The constructor
 * registers handlers for Add and Remove. Each handler hands the raw data to
 * NotificationTasks.Notify with the listener type and event-args type, then calls the matching
 * member-update callback with the session. DoTask passes the table, session, code and data string
 * on to NotificationTasks.Run.
 */
using System;
using System.Collections.Generic;
using FriendGraph.Model;

namespace FriendGraph
{
    /// <summary>
    /// Notifications of kind FriendGroupNotification (WSFriendGroupNotificationCode): members added to or removed from a
    /// friend group.
    /// </summary>
    internal class FriendGroupNotification : INotificationTasksBase
    {
        private readonly Dictionary<WSFriendGroupNotificationCode, NotificationDelegate> _tasks = new Dictionary<WSFriendGroupNotificationCode, NotificationDelegate>();

        public FriendGroupNotification()
        {
            // Dictionary.Add throws on a duplicate key, so each code gets exactly one handler. The
            // session is a lambda parameter, so each notification uses the session it arrived
            // with.
            _tasks.Add(WSFriendGroupNotificationCode.Add, (session, data) =>
                NotificationTasks.Notify<IFriendGroupMemberUpdateDelegate, FriendGroupMemberChangeNotificationEventArgs>(data, (d, args) => d.OnFriendGroupMemberAdd(session, args)));
            _tasks.Add(WSFriendGroupNotificationCode.Remove, (session, data) =>
                NotificationTasks.Notify<IFriendGroupMemberUpdateDelegate, FriendGroupMemberChangeNotificationEventArgs>(data, (d, args) => d.OnFriendGroupMemberRemove(session, args)));
        }

        public void DoTask(FriendGraphSession session, IConvertible code, string dataStr)
        {
            NotificationTasks.Run(_tasks, session, code, dataStr);
        }
    }
}
