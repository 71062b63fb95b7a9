/*
 * Switches the chat tab's areas on and off: the chat list, the loading view, the empty-history
 * view, the friend picker and the group-exists dialog. It also spawns chat and friend rows from
 * prefabs. It holds no chat data, and the caller fills each spawned row. Most visibility changes
 * go through AddressBookCommonUtils.SetGameObjectActive.
 */
using FriendGraph;
using SmartLocalization;
using TMPro;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    /// <summary>The chat tab's list: chat rows, the empty-history and loading views, the friends to start a chat with.</summary>
    public class AddressBookChatListView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private GameObject chatListUIRoot;
        [SerializeField] private Transform chatItemSpawnRoot;
        [SerializeField] private GameObject chatItemPrefab;
        [SerializeField] private GameObject emptyChatHistoryUIRoot;
        [SerializeField] private GameObject listLoadingUIRoot;
        [SerializeField] private InteractButton createGroupButton;
        [SerializeField] private GameObject friendListUIRoot;
        [SerializeField] private Transform friendItemSpawnRoot;
        [SerializeField] private GameObject friendItemPrefab;
        [SerializeField] private InteractButton createChatGroupNextButton;
        [SerializeField] private GameObject chatGroupExistDialog;

        public void ChangeLanguage()
        {
            AddressBookCommonUtils.SetText(titleText, LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Title"));
        }

        /// <summary>
        /// The default view hides the loading view, the friend picker and the dialog. The chat list
        /// and the empty-history view stay as they were.
        /// </summary>
        public void EnableDefaultView()
        {
            AddressBookCommonUtils.SetGameObjectActive(listLoadingUIRoot, false);
            AddressBookCommonUtils.SetGameObjectActive(friendListUIRoot, false);
            AddressBookCommonUtils.SetGameObjectActive(chatGroupExistDialog, false);
        }

        /// <summary>
        /// The loading view ends in the same call that shows the list; the empty-history view is
        /// left untouched.
        /// </summary>
        public void EnableChatListUI()
        {
            AddressBookCommonUtils.SetGameObjectActive(chatListUIRoot, true);
            AddressBookCommonUtils.SetGameObjectActive(listLoadingUIRoot, false);
        }

        public void DisableChatListUI()
        {
            AddressBookCommonUtils.SetGameObjectActive(chatListUIRoot, false);
        }

        public bool IsChatListUiVisible()
        {
            // activeInHierarchy is also false when a parent is inactive, even if the list root
            // itself is set active.
            return chatListUIRoot.activeInHierarchy;
        }

        public void EnableListLoadingUI()
        {
            AddressBookCommonUtils.SetGameObjectActive(listLoadingUIRoot, true);
        }

        public void SetEmptyChatHistoryUI(bool isEmpty)
        {
            AddressBookCommonUtils.SetGameObjectActive(emptyChatHistoryUIRoot, isEmpty);
        }

        /// <summary>
        /// createGroupButton is used without a null check, so the field must be assigned.
        /// </summary>
        public void SetCreateGroupButtonVisible(bool visible)
        {
            AddressBookCommonUtils.SetGameObjectActive(createGroupButton.gameObject, visible);
        }

        public void SetCreateGroupButtonInteractable(bool value)
        {
            // Interactable is separate from visible: a shown button can still be disabled.
            createGroupButton.SetBtnEnable(value);
        }

        public void SetCreateChatGroupNextButtonInteractable(bool value)
        {
            createChatGroupNextButton.SetBtnEnable(value);
        }

        /// <summary>A new chat row under the list (or under targetParent).</summary>
        public GameObject GenerateChatItem(Transform targetParent)
        {
            // Unity's null check also treats a destroyed targetParent as null, so such a row falls
            // back to chatItemSpawnRoot.
            return Instantiate(chatItemPrefab, targetParent != null ? targetParent : chatItemSpawnRoot);
        }

        /// <summary>A friend row to pick for a new chat.</summary>
        public GameObject AddFriend(IUserRelationship friend)
        {
            // Adding any friend row also reveals the friend picker. A friend with the username
            // "abc" gives a row named "Friend_abc"; the caller sets up the returned row.
            AddressBookCommonUtils.SetGameObjectActive(friendListUIRoot, true);
            GameObject item = Instantiate(friendItemPrefab, friendItemSpawnRoot);
            item.name = "Friend_" + friend.PreferredUsername;
            return item;
        }

        /// <summary>A chat was started from the friend list: back to the chat list.</summary>
        public void StartAChatSuccessfulUI()
        {
            // The friend picker is hidden first, and then EnableChatListUI shows the list and ends
            // the loading view.
            AddressBookCommonUtils.SetGameObjectActive(friendListUIRoot, false);
            EnableChatListUI();
        }

        public void enableChatGroupExistDialog(bool enable)
        {
            // EnableDefaultView also hides this dialog.
            AddressBookCommonUtils.SetGameObjectActive(chatGroupExistDialog, enable);
        }
    }
}
