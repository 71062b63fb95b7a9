/*
 * Pairs IUser with ISearchable into one type, adding no members.
 */
namespace FriendGraph
{
    public interface IUserSearchable : IUser, ISearchable
    {
    }
}
