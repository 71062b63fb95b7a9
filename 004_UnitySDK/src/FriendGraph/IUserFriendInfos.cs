/*
 * Combines IUsers with IIri into one type, declaring nothing further.
 */
namespace FriendGraph
{
    public interface IUserFriendInfos : IUsers, IIri
    {
    }
}
