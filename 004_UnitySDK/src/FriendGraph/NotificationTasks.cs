/*
 * Turns each WSNotificationCode into a handler that parses the message's JSON data into the
 * event-args type for that code and calls the matching listener method with the session. DoTask
 * converts the incoming code to the enum, looks up the handler and runs it. A code with no handler
 * throws. Parsing happens on the caller's thread, and the listener call goes through the
 * DelegateWrapper held by WebSockeMessageHandler. Notify and Run are static so
 * UserNotificationTasks can reuse them with its own table.
 */
using System;
using System.Collections.Generic;
using FriendGraph.Model;
using UnityEngine;

namespace FriendGraph
{
    /// <summary>
    /// Notifications of kind Notification (WSNotificationCode): friends, requests, notes and chats, to their listeners.
    /// </summary>
    internal class NotificationTasks : INotificationTasksBase
    {
        /// <summary>
        /// Filled once in the constructor and only read afterwards. Dictionary.Add throws on a
        /// duplicate key, so each code can be registered only once.
        /// </summary>
        private readonly Dictionary<WSNotificationCode, NotificationDelegate> _tasks = new Dictionary<WSNotificationCode, NotificationDelegate>();

        public NotificationTasks()
        {
            // Several codes share one listener interface (INotesChangedDelegate covers notes, chat
            // profile, members, join/leave, muted notes and read counts) but parse different args
            // types. Each code's args type must match the shape of the server's data, or
            // JsonUtility leaves the unmatched fields at their defaults.
            _tasks.Add(WSNotificationCode.FriendList, (session, data) =>
                Notify<IFriendListDelegate, UsersListNotificationEventArgs>(data, (d, args) => d.OnFriendListChange(session, args)));
            _tasks.Add(WSNotificationCode.FriendReceiveRequest, (session, data) =>
                Notify<IFriendRequestsDelegate, UsersListNotificationEventArgs>(data, (d, args) => d.OnFriendReceiveRequestsChange(session, args)));
            _tasks.Add(WSNotificationCode.FriendSendRequest, (session, data) =>
                Notify<IFriendRequestsDelegate, UsersListNotificationEventArgs>(data, (d, args) => d.OnFriendSendRequestsChange(session, args)));
            _tasks.Add(WSNotificationCode.NoteUpdate, (session, data) =>
                Notify<INotesChangedDelegate, NoteNotificationEventArgs>(data, (d, args) => d.OnNotesChanged(session, args)));
            _tasks.Add(WSNotificationCode.GroupChatProfileUpdate, (session, data) =>
                Notify<INotesChangedDelegate, ChatProfileNotificationEventArgs>(data, (d, args) => d.OnChatProfileChanged(session, args)));
            _tasks.Add(WSNotificationCode.GroupChatMemberUpdate, (session, data) =>
                Notify<INotesChangedDelegate, ChatNotificationEventArgs>(data, (d, args) => d.OnChatMembersChanged(session, args)));
            _tasks.Add(WSNotificationCode.GroupChatJoinOrLeave, (session, data) =>
                Notify<INotesChangedDelegate, ChatNotificationEventArgs>(data, (d, args) => d.OnJoinOrLeaveChat(session, args)));
            _tasks.Add(WSNotificationCode.ChatListUpdate, (session, data) =>
                Notify<IChatListUpdateDelegate, UsersListNotificationEventArgs>(data, (d, args) => d.OnChatListChange(session, args)));
            _tasks.Add(WSNotificationCode.MutedNoteUpdate, (session, data) =>
                Notify<INotesChangedDelegate, NoteNotificationEventArgs>(data, (d, args) => d.OnMutedNotesChanged(session, args)));
            _tasks.Add(WSNotificationCode.NoteReadNumUpdate, (session, data) =>
                Notify<INotesChangedDelegate, NoteReadNotificationEventArgs>(data, (d, args) => d.OnNoteReadNumUpdate(session, args)));
            _tasks.Add(WSNotificationCode.OtherUserOnlineStatusUpdate, (session, data) =>
                Notify<IUserOnlineStatusUpdateDelegate, OtherUserOnlineStatusNotificationEventArgs>(data, (d, args) => d.OnOtherUserOnlineStatusUpdate(session, args)));
        }

        /// <summary>
        /// Read from WebSockeMessageHandler._delegateWrapper on every access, so it always reflects
        /// what that field holds when a notification arrives.
        /// </summary>
        internal static DelegateWrapper Wrapper => WebSockeMessageHandler._delegateWrapper;

        /// <summary>Reads the notification here, then calls the listeners with it on the main thread.</summary>
        internal static void Notify<TListener, TArgs>(string dataStr, Action<TListener, TArgs> call) where TListener : IDelegateListener
        {
            // Parsed before Invoke, so a malformed payload throws here and no listener runs. The
            // one args object is shared by every listener the wrapper calls.
            TArgs args = JsonUtility.FromJson<TArgs>(dataStr);
            Wrapper.Invoke<TListener>(d => call(d, args));
        }

        /// <summary>Runs the task of the code; a code with no task is an error of the response.</summary>
        internal static void Run<TCode>(Dictionary<TCode, NotificationDelegate> tasks, FriendGraphSession session, IConvertible code, string dataStr)
            where TCode : struct, Enum
        {
            // Enum.ToObject accepts any integer, including ones with no declared member. For
            // example, 99 becomes (TCode)99, misses the lookup below and ends in the throw.
            TCode key = (TCode)Enum.ToObject(typeof(TCode), code.ToInt32(null));
            if (!tasks.TryGetValue(key, out NotificationDelegate task))
            {
                // The exception carries the account id and the raw data string, not a parsed
                // object.
                throw ErrorResponseException.WebSocketResponseErrorException(session.AccountID, dataStr);
            }
            task(session, dataStr);
        }

        public void DoTask(FriendGraphSession session, IConvertible code, string dataStr)
        {
            Run(_tasks, session, code, dataStr);
        }
    }
}
