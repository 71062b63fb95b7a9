/*
 * Merges IUser and IDomainName into one type, declaring nothing further.
 */
namespace FriendGraph.Business
{
    public interface IBusinessUserInfo : IUser, IDomainName
    {
    }
}
