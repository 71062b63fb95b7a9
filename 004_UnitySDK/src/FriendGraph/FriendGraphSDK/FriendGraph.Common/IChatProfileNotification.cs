/*
 * Chat notification that adds a name and summary to the target IRI.
 */
namespace FriendGraph
{
    public interface IChatProfileNotification : IChatNotification
    {
        string Summary { get; }

        string Name { get; }
    }
}
