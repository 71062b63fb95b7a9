/*
 * Listener notified with the session and a users-list notification when chats change.
 */
namespace FriendGraph
{
    public interface IChatListUpdateDelegate : IDelegateListener
    {
        void OnChatListChange(FriendGraphSession session, INotificationEventArgs<IUsersListNotification> notification);
    }
}
