/*
 * Extends IDatas over IFriendshipStatus alone, without IDataRange, and adds no members.
 */
namespace FriendGraph
{
    public interface IUsersFriendshipStatus : IDatas<IFriendshipStatus>
    {
    }
}
