/*
 * Friend request contracts: one listener with separate callbacks for sent and received request
 * changes, both using the user-relationship list payload, and a holder that exposes the Send and
 * Receive user sets.
 */
namespace FriendGraph
{
    public interface IFriendRequestsDelegate : IDelegateListener
    {
        void OnFriendSendRequestsChange(FriendGraphSession session, INotificationEventArgs<IUsersListNotification> notification);
        void OnFriendReceiveRequestsChange(FriendGraphSession session, INotificationEventArgs<IUsersListNotification> notification);
    }

    public interface IFriendSendReceiveRequests
    {
        IUsers Send { get; }
        IUsers Receive { get; }
    }
}
