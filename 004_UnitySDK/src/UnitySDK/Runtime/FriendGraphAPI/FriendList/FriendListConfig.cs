/*
 * A listener callback that receives the session and a notification whose payload lists the changed
 * user relationships.
 */
namespace FriendGraph
{
    public interface IFriendListDelegate : IDelegateListener
    {
        void OnFriendListChange(FriendGraphSession session, INotificationEventArgs<IUsersListNotification> notification);
    }
}
