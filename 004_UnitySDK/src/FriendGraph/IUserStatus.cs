/*
 * Gathers IUser and five more interfaces into one type without members.
 */
namespace FriendGraph
{
    public interface IUserStatus : IUser, ISummary, IMessageNotification, IListFriend, IShowOnlineLocation, IShowOnlineStatus
    {
    }
}
