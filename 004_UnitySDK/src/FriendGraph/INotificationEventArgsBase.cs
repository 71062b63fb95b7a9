namespace FriendGraph
{
    /// <summary>
    /// Base of every notification handed to the listeners.
    /// </summary>
    public interface INotificationEventArgsBase
    {
    }
}
