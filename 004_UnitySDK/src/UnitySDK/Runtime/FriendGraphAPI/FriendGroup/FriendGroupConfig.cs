/*
 * Contracts for friend groups: a group shape that is generic over its member type, plus a listener
 * whose add and remove callbacks share one member-change payload.
 */
namespace FriendGraph
{
    public interface IFriendGroupBase<T>
    {
        string Name { get; }
        string FriendGroupID { get; }
        /// <summary>
        /// Kept apart from Members; nothing here ties it to Members.Count.
        /// </summary>
        int MembersNum { get; }
        System.Collections.Generic.List<T> Members { get; }
    }
    
    public interface IFriendGroupMemberChangeNotification : IIri
    {
        string[] Members { get; }
    }

    public interface IFriendGroupMemberUpdateDelegate : IDelegateListener
    {
        void OnFriendGroupMemberAdd(FriendGraphSession session, INotificationEventArgs<IFriendGroupMemberChangeNotification> notification);

        void OnFriendGroupMemberRemove(FriendGraphSession session, INotificationEventArgs<IFriendGroupMemberChangeNotification> notification);
    }
}
