/*
 * A sample row of the recycled list, with four texts and three icons, each set separately. Every
 * method passes its one serialized text or icon to AddressBookCommonUtils. The row holds no data
 * of its own. A caller fills a row by calling the Set and Show methods for each item it binds.
 */
using TMPro;
using UnityEngine;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    /// <summary>A sample row of the recycled list: name, id, location and count texts and their icons.</summary>
    public class AddressBookExampleListItemView : MonoBehaviour
    {
        /// <summary>
        /// The row's texts are written only through the Set methods below.
        /// </summary>
        [SerializeField] private TextMeshProUGUI nameText;
        [SerializeField] private TextMeshProUGUI idText;
        [SerializeField] private TextMeshProUGUI locationText;
        [SerializeField] private TextMeshProUGUI countText;
        /// <summary>
        /// The icons are shown or hidden independently of one another and of the texts.
        /// </summary>
        [SerializeField] private GameObject statusIcon;
        [SerializeField] private GameObject avatarIcon;
        [SerializeField] private GameObject locationIcon;

        public void ShowStatusIcon(bool show)
        {
            AddressBookCommonUtils.SetGameObjectActive(statusIcon, show);
        }

        public void ShowAvatarIcon(bool show)
        {
            AddressBookCommonUtils.SetGameObjectActive(avatarIcon, show);
        }

        public void ShowLocationIcon(bool show)
        {
            AddressBookCommonUtils.SetGameObjectActive(locationIcon, show);
        }

        public void SetNameText(string text)
        {
            AddressBookCommonUtils.SetText(nameText, text);
        }

        public void SetIdText(string text)
        {
            AddressBookCommonUtils.SetText(idText, text);
        }

        public void SetLocationText(string text)
        {
            AddressBookCommonUtils.SetText(locationText, text);
        }

        public void SetCountText(string text)
        {
            AddressBookCommonUtils.SetText(countText, text);
        }
    }
}
