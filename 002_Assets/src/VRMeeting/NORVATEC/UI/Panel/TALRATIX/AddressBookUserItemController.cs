using FriendGraph;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    /// <summary>A user shown by head icon and name (chat titles, member rows); the base of the contact rows.</summary>
    public class AddressBookUserItemController : MonoBehaviour
    {
        [SerializeField] protected AddressBookUserItemView addressBookUserItemView;
        [SerializeField] private float preferredWidth = 48f;

        protected IUserRelationship userRelationship;

        public void SetUser(IUserRelationship user)
        {
            userRelationship = user;
            addressBookUserItemView.SetDisplayName(string.IsNullOrEmpty(user.NickName) ? user.Name : user.NickName);
            addressBookUserItemView.SetHeadIcon(user.HeadIconDataUrl);
        }

        /// <summary>Several icons share a title's row: each gets its share of the width.</summary>
        public void SetPreferredWidthSmall(int iconCount)
        {
            LayoutElement layoutElement = GetComponent<LayoutElement>();
            if (layoutElement != null)
            {
                layoutElement.preferredWidth = preferredWidth / Mathf.Max(1, iconCount);
            }
        }

        public string GetUserPreferredName()
        {
            return userRelationship?.PreferredUsername;
        }
    }
}
