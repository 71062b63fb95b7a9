using FriendGraph;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    /// <summary>A member row of a group chat's details.</summary>
    public class AddressBookUserContactFriendItemLController : AddressBookUserItemController
    {
        public void SetFriendItem(IUserRelationship friend)
        {
            SetUser(friend);
        }
    }
}
