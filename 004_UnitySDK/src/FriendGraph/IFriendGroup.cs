/*
 * Closes IFriendGroupBase over string as its type argument and declares no members.
 */
namespace FriendGraph
{
    public interface IFriendGroup : IFriendGroupBase<string>
    {
    }
}
