/*
 * Base chat notification exposing only the target chat's IRI.
 */
namespace FriendGraph
{
    public interface IChatNotification
    {
        string TargetChatIri { get; }
    }
}
