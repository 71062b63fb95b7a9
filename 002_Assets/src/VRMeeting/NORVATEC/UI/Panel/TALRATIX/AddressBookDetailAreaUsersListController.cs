/*
 * Builds the group chat details view from an IChat. SetChat first wipes the previous rows and tag
 * name through ResetData. It then fills the title, head icons and count, and adds one row per
 * member, each wired to open that member's profile. Most buttons route through Leave, so pressing
 * them closes this view and then reports the press. The edit-name, options and options-menu leave
 * buttons keep the view open. Callbacks survive ResetData and are dropped only by ClearCallbacks.
 */
using System;
using System.Collections.Generic;
using FriendGraph;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    /// <summary>
    /// A group chat's details: its name, member count and member rows, with back, message, add-user and the options
    /// menu (edit members, leave). Leaving the view hides it.
    /// </summary>
    public class AddressBookDetailAreaUsersListController : MonoBehaviour
    {
        [SerializeField] private AddressBookDetailAreaView addressBookDetailAreaView;

        public Action cancelButtonCallback;
        public Action<string> enterGroupNameButtonCallback;
        public Action backButtonCallback;
        public Action<IUserRelationship> selectUserProfileCallback;
        public Action<IChat> addUserItemCallback;
        public Action messageBtnPressCallback;
        public Action optionsMenuBtnPressCallback;
        public Action optionsMenuEditCallback;
        public Action<IChat> chatRoomDetailOptionsMenuLeaveCallback;
        public Action editGroupChatNameBtnPressCallback;

        private readonly List<GameObject> memberItems = new List<GameObject>();

        public IChat CurrentChat { get; private set; }

        public string TargetTagName { get; private set; } = "";

        public void ClearCallbacks()
        {
            cancelButtonCallback = null;
            enterGroupNameButtonCallback = null;
            backButtonCallback = null;
            selectUserProfileCallback = null;
            addUserItemCallback = null;
            messageBtnPressCallback = null;
            optionsMenuBtnPressCallback = null;
            optionsMenuEditCallback = null;
            chatRoomDetailOptionsMenuLeaveCallback = null;
            editGroupChatNameBtnPressCallback = null;
        }

        public void ResetData()
        {
            CurrentChat = null;
            TargetTagName = "";
            // Empties the tag-name input along with TargetTagName so the field and the property
            // agree.
            addressBookDetailAreaView.ResetTagNameInputField();
            foreach (GameObject item in memberItems)
            {
                Destroy(item);
            }
            memberItems.Clear();
        }

        public void SetEditChatUiMode(bool edit)
        {
            addressBookDetailAreaView.SetEditChatGroupNameUiMode(edit);
        }

        public void SetChat(IChat chat)
        {
            // Resetting first keeps the rows of an earlier chat from piling up under the new one.
            ResetData();
            CurrentChat = chat;
            addressBookDetailAreaView.EnableUserListViewUI();
            addressBookDetailAreaView.ChangeDetailAreaViewLanguage();
            addressBookDetailAreaView.DisableChatRoomDetailOptionsMenu();
            // The title and count use Member.Total while the rows come from Member.Data, so the
            // shown number follows Total even if Data holds a different number of entries.
            addressBookDetailAreaView.SetUserListViewTitle(chat.Name, chat.Member.Total);
            addressBookDetailAreaView.SetUserListViewTitleHeadIcon(chat.Member.Data);
            addressBookDetailAreaView.SetGroupMemberNumber(chat.Member.Total);
            foreach (IUserRelationship member in chat.Member.Data)
            {
                GameObject item = addressBookDetailAreaView.AddChatGroupMemberItem(member);
                // The lambda captures this iteration's member, so each row opens its own member's
                // profile.
                item.GetComponent<InteractButton>().OnPressedUpEvent.AddListener(() => OnMemberPressed(member));
                memberItems.Add(item);
            }
        }

        /// <summary>The shown chat changed (name, members): show it again.</summary>
        public void UpdateChat(IChat chat)
        {
            // While this view is hidden the call is ignored; the next SetChat draws the current
            // state.
            if (gameObject.activeInHierarchy)
            {
                SetChat(chat);
            }
        }

        public void OnChatRoomDetailOptionsButtonPress()
        {
            // The options button toggles the menu: a second press closes it.
            if (addressBookDetailAreaView.IsChatRoomDetailOptionsMenuOpened())
            {
                addressBookDetailAreaView.DisableChatRoomDetailOptionsMenu();
                return;
            }
            addressBookDetailAreaView.EnableChatRoomDetailOptionsMenu();
        }

        private void Leave(Action then)
        {
            // The view hides before the callback runs, so anything the callback turns back on,
            // this view included, stays on.
            gameObject.SetActive(false);
            then?.Invoke();
        }

        private void OnMemberPressed(IUserRelationship member) => Leave(() => selectUserProfileCallback?.Invoke(member));
        public void OnBackButtonPress() => Leave(backButtonCallback);
        public void OnCancelButtonPress() => Leave(cancelButtonCallback);
        public void OnMessageButtonPress() => Leave(messageBtnPressCallback);
        /// <summary>
        /// CurrentChat is read at press time, after hiding, which does not clear it.
        /// </summary>
        public void OnAddUserButtonPress() => Leave(() => addUserItemCallback?.Invoke(CurrentChat));
        public void OnEditGroupNameButtonPress() => editGroupChatNameBtnPressCallback?.Invoke();
        public void OnOptionsButtonPress() => optionsMenuBtnPressCallback?.Invoke();

        public void OnOptionsMenuEditPress()
        {
            addressBookDetailAreaView.DisableChatRoomDetailOptionsMenu();
            Leave(optionsMenuEditCallback);
        }

        public void OnOptionsMenuLeavePress()
        {
            // The menu closes, but leaving the group keeps this view shown and passes CurrentChat
            // to the callback.
            addressBookDetailAreaView.DisableChatRoomDetailOptionsMenu();
            chatRoomDetailOptionsMenuLeaveCallback?.Invoke(CurrentChat);
        }
    }
}
