/*
 * Merges IUser, IOnlineLocation and IUserHeartBeatStatus, adding no members of its own.
 */
namespace FriendGraph
{
    public interface IUserOnLineInfoStatus : IUser, IOnlineLocation, IUserHeartBeatStatus
    {
    }
}
