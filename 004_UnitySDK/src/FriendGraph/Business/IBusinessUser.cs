/*
 * Joins a business user's status and info into one interface.
 */
namespace FriendGraph.Business
{
    public interface IBusinessUser : IBusinessUserStatus, IBusinessUserInfo
    {
    }
}
