/*
 * Closes IFriendGroupBase over IUserOnLineInfoStatus and adds no members of its own.
 */
namespace FriendGraph
{
    public interface IFriendGroupInfo : IFriendGroupBase<IUserOnLineInfoStatus>
    {
    }
}
