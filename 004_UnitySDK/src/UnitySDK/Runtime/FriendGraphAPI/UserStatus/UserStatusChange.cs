/*
 * Payload for friend list and friend request notifications: an array of user relationships.
 */
namespace FriendGraph
{
    public interface IUsersListNotification
    {
        IUserRelationship[] ObjectUserList { get; }
    }
}
