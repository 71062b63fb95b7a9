/*
 * Note and group-chat contracts. A note carries content, sender, receiver, read count and files,
 * while read-count updates arrive as their own payload of per-note counts. The listener's six
 * callbacks use four payload types, each wrapped in INotificationEventArgs so handlers also get
 * the Operation.
 */
using System;

namespace FriendGraph
{
    public interface INote : IIri
    {
        string Content { get; }
        long CreateTime { get; }
        IUser Receiver { get; }
        IUser Sender { get; }
        /// <summary>
        /// Nested in INote, so outside code names it INote.IFile.
        /// </summary>
        public interface IFile
        {
            string Name { get; }
            string Type { get; }
            string Url { get; }
        }
        int ReadNum { get; }
        IFile[] Files { get; }
    }

    public interface INoteReadNotification
    {
        string TargetNoteIri { get; }
        /// <summary>
        /// Each entry pairs a NoteIri with its ReadNum, so one notification can carry counts for
        /// several notes besides TargetNoteIri.
        /// </summary>
        public interface INoteRead
        {
            string NoteIri { get; }
            int ReadNum { get; }
        }
        INoteRead[] Note { get; }
    }

    public interface IGroupChatInfo : IIri
    {
        string Name { get; }
        long LastNoteCreateTime { get; }
    }

    /// <summary>
    /// The outcome of a group chat member request, reported as three separate string lists named
    /// Duplicate, Fail and Success.
    /// </summary>
    public interface IGroupChatMemberResponse
    {
        System.Collections.Generic.List<string> Duplicate { get; }
        System.Collections.Generic.List<string> Fail { get; }
        System.Collections.Generic.List<string> Success { get; }
    }

    public interface INoteNotification : IChatNotification
    {
        INote Note { get; }
    }

    public interface INotesChangedDelegate : IDelegateListener
    {
        void OnNotesChanged(FriendGraphSession session, INotificationEventArgs<INoteNotification> notification);
        void OnMutedNotesChanged(FriendGraphSession session, INotificationEventArgs<INoteNotification> notification);
        void OnChatProfileChanged(FriendGraphSession session, INotificationEventArgs<IChatProfileNotification> notification);
        /// <summary>
        /// OnChatMembersChanged and OnJoinOrLeaveChat receive the plain IChatNotification, without
        /// the Note field that INoteNotification adds.
        /// </summary>
        void OnChatMembersChanged(FriendGraphSession session, INotificationEventArgs<IChatNotification> notification);
        void OnJoinOrLeaveChat(FriendGraphSession session, INotificationEventArgs<IChatNotification> notification);
        void OnNoteReadNumUpdate(FriendGraphSession session, INotificationEventArgs<INoteReadNotification> notification);
    }
}
