/*
 * Online-status contracts: a status string, a change payload that adds Iri and locations, a
 * location pair, and an update listener.
 */
namespace FriendGraph
{
    public interface IOnlineStatus
    {
        string OnlineStatus { get; set; }
    }
    
    public interface IUserOnlineStatusChangeNotification : IIri, IOnlineStatus
    {
        IUserLocation[] Locations { get; }
    }

    public interface IOnlineLocation
    {
        string OnlineLocation { get; set; }
        string OnlineLocationUrl { get; set; }
    }

    public interface IUserOnlineStatusUpdateDelegate : IDelegateListener
    {
        /// <summary>
        /// The own-status callback gets only IOnlineStatus, with no Iri or Locations, unlike the
        /// other-user callback.
        /// </summary>
        void OnUserOnlineStatusUpdate(FriendGraphSession session, INotificationEventArgs<IOnlineStatus> notification);

        void OnOtherUserOnlineStatusUpdate(FriendGraphSession session, INotificationEventArgs<IUserOnlineStatusChangeNotification> notification);
    }
}
