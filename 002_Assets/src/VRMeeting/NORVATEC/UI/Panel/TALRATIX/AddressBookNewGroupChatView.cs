/*
 * Shows or hides the panel for starting a group chat, adds one friend row per call under the spawn
 * root, shows a member count, and switches the Next button on or off. Each time the panel opens,
 * Next starts switched off, so callers must enable it again through
 * SetCreateChatGroupNextButtonInteractable. A successful start only hides the panel.
 */
using FriendGraph;
using TMPro;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    /// <summary>Starting a group chat: the friends to pick from, their number, and Next.</summary>
    public class AddressBookNewGroupChatView : MonoBehaviour
    {
        [SerializeField] private GameObject startAGroupChatUIRoot;
        [SerializeField] private Transform friendItemSpawnRoot;
        [SerializeField] private GameObject friendItemPrefab;
        [SerializeField] private TextMeshProUGUI orgMembersNumbersText;
        [SerializeField] private InteractButton createChatGroupNextButton;

        public void EnableStartAGroupChatUI()
        {
            AddressBookCommonUtils.SetGameObjectActive(startAGroupChatUIRoot, true);
            // Next is reset here, after the root is activated, so a panel that is reopened never
            // keeps the state it had when last shown.
            SetCreateChatGroupNextButtonInteractable(false);
        }

        public void DisableStartAGroupChatUI()
        {
            AddressBookCommonUtils.SetGameObjectActive(startAGroupChatUIRoot, false);
        }

        public void StartAGroupChatSuccessfulUI()
        {
            DisableStartAGroupChatUI();
        }

        public GameObject AddFriend(IUserRelationship friend)
        {
            GameObject item = Instantiate(friendItemPrefab, friendItemSpawnRoot);
            // The row is named "Friend_" plus the friend's PreferredUsername. The instance is
            // returned so the caller can fill it in.
            item.name = "Friend_" + friend.PreferredUsername;
            return item;
        }

        public void SetCreateChatGroupNextButtonInteractable(bool value)
        {
            createChatGroupNextButton.SetBtnEnable(value);
        }

        public void SetOrgMembersNumbersText(int number)
        {
            // The count is shown as plain integer text, so 12 shows as "12".
            AddressBookCommonUtils.SetText(orgMembersNumbersText, number.ToString());
        }
    }
}
