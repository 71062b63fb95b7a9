/*
 * A user's friendship entry: identity plus a settable Status and CreateTime, the latter a long.
 */
namespace FriendGraph
{
    public interface IFriendshipStatus : IUser, INickName, IIri
    {
        string Status { set; get; }
        long CreateTime { set; get; }
    }
}
