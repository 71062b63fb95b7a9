/*
 * Gathers seven interfaces, Business.IBusinessUser among them, into one memberless type.
 */
namespace FriendGraph
{
    public interface IUserRelationship : IUserStatus, IFriendshipStatus, IHeadIconDataUrl, IOnlineStatus, IOnlineLocation, IFavorite, Business.IBusinessUser
    {
    }
}
