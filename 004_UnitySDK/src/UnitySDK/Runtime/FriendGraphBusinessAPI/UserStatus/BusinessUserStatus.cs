/*
 * Business user status composed from five interfaces, adding OrgIds and Phone.
 */
namespace FriendGraph.Business
{
    public interface IBusinessUserStatus : IUserStatus, IUserSearchable, IUserUploadSetting, IEmail, ICommunityServiceUsed
    {
        string[] OrgIds { get; }
        string Phone { get; }
    }
}
