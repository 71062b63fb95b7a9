/*
 * Drives the address book's group-chat member picker in two modes: starting a new group chat and
 * editing an existing chat's members. Both entry points rebuild one row per friend from
 * VRMeetingAddressBookDataManager.FriendList. Each row's select and deselect callbacks feed the
 * shared member-list controller, and that controller's NextButtonCallback is pointed at the
 * handler for the current mode. In create mode, Next runs a one-frame coroutine, builds a default
 * name capped at MAX_TAG_NAME_LENGTH and opens a naming dialog whose OK sends the create request.
 * In edit mode, Next diffs old and new members and sends remove and add requests, with rows
 * matched to users by PreferredUsername throughout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FriendGraph;
using UnityEngine;
using VRMeeting.AddressBook;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    public class AddressBookNewGroupChatController : MonoBehaviour
    {
        /// <summary>
        /// Scene references assigned in the Inspector; none is checked for null, so every one must
        /// be set.
        /// </summary>
        [SerializeField] private AddressBookNewGroupChatView           addressBookNewGroupChatView;
        [SerializeField] private AddressBookDetailAreaEditChatMemberListController addressBookDetailAreaEditChatMemberListController;
        [SerializeField] private AddressBookDialogManager              addressBookDialogManager;
        [SerializeField] private AddressBookDetailAreaView             addressBookDetailAreaView;
        [SerializeField] private AddressBookDetailAreaRsrChatController addressBookDetailAreaRsrChatController;
        
        /// <summary>
        /// Row controllers currently shown in the picker, destroyed and cleared on each rebuild;
        /// every lookup from a user to a row scans this list by PreferredUsername.
        /// </summary>
        private List<AddressBookContactChooseItemController> friendGameObjectList = new List<AddressBookContactChooseItemController>();

        /// <summary>
        /// Keeps the running duplicate-member check so a second Next press can stop the earlier one
        /// before starting another.
        /// </summary>
        private IEnumerator checkChatGroupHasSameMembersCoroutine;
        /// <summary>
        /// Upper bound for the generated default group name, also passed to the naming dialog as
        /// its length limit.
        /// </summary>
        private const int MAX_TAG_NAME_LENGTH = 30;
        /// <summary>
        /// Set by createChatGroup and only read by its log line.
        /// </summary>
        private string targetGroupChatName = "";

        /// <summary>
        /// ClearItems runs before ShowOrgMembersList reads the selected members, so row highlights
        /// reflect the member list after it was cleared.
        /// </summary>
        public void OnStartAGroupChatButtonPress()
        {
            Debug.Log($"[AddressBookNewGroupChatController][OnStartAGroupChatButtonPress]");
            addressBookNewGroupChatView.EnableStartAGroupChatUI();
            addressBookDetailAreaEditChatMemberListController.NextButtonCallback = OnStartAGroupChatNextButtonPress;
            addressBookDetailAreaEditChatMemberListController.ClearItems();
            
            ShowOrgMembersList(VRMeetingAddressBookDataManager.instance.FriendList);
        }
        
        /// <summary>
        /// Rebuilds the picker rows for create mode, passing searchKeyword to each row, and
        /// highlights the rows of friends who are already selected.
        /// </summary>
        private void ShowOrgMembersList(List<IUserRelationship> friends, string searchKeyword = null)
        {
            // Old rows are destroyed before new ones are added, so repeated calls never stack
            // duplicate rows.
            if (friendGameObjectList != null && friendGameObjectList.Count > 0) {
                foreach (AddressBookContactChooseItemController item in friendGameObjectList) {
                    Destroy(item.gameObject);
                }
                    
                friendGameObjectList.Clear();
            }

            // Copies the selected members once so the per-friend scan below reads a fixed
            // snapshot.
            List<IUserRelationship> selectedUsers = new List<IUserRelationship>();
            selectedUsers.AddRange(addressBookDetailAreaEditChatMemberListController.getSelectdChatMembers());
            foreach (var friend in friends)
            {
                var newFriendItemGameObject = addressBookNewGroupChatView.AddFriend(friend);
                // A friend whose view item is null or lacks a chooser component gets no row and no
                // callbacks, yet is still counted by SetOrgMembersNumbersText below.
                if (newFriendItemGameObject != null)
                {
                    var chooseItemController = newFriendItemGameObject.GetComponent<AddressBookContactChooseItemController>();
                    if (chooseItemController != null)
                    {
                        chooseItemController.selectedCallback = OnUserSelected;
                        chooseItemController.deselectedCallback = OnUserUnSelected;
                        chooseItemController.SetUser(friend, true, true, searchKeyword);
                        friendGameObjectList.Add(chooseItemController);
                        // Linear scan per friend; for example 3 friends with 1 selected member
                        // highlight exactly one row.
                        foreach (IUserRelationship user in selectedUsers) {
                            if (friend.PreferredUsername.Equals(user.PreferredUsername)) {
                                // Only the background is highlighted here, unlike edit mode, which
                                // checks the row's button.
                                chooseItemController.ShowSelectedBackground(true);
                                break;
                            }
                                
                        }
                    }
                }
            }
            
            // The count shown is friends.Count, not the number of rows actually created.
            addressBookNewGroupChatView.SetOrgMembersNumbersText(friends.Count);
        }
        
        
        /// <summary>
        /// Same picker as create mode, but Next routes to the member-update handler and the
        /// member-list controller is given the chat being edited.
        /// </summary>
        public void EnableEditGroupChatMembersUI(IChat theCurrentChat, List<IUserRelationship> groupUserList)
        {
            addressBookNewGroupChatView.EnableStartAGroupChatUI();
            addressBookDetailAreaEditChatMemberListController.NextButtonCallback = OnEditChatGroupMembersUpdateButtonPress;
            addressBookDetailAreaEditChatMemberListController.SetChat(theCurrentChat);
            addressBookDetailAreaEditChatMemberListController.ClearItems();
            
            ShowEditOrgMembersList(VRMeetingAddressBookDataManager.instance.FriendList, groupUserList);
        }

        /// <summary>
        /// Seeds the member list with the group's current members, then rebuilds rows and checks
        /// those that belong to the group; unlike create mode it passes no search keyword and does
        /// not update the count text.
        /// </summary>
        private void ShowEditOrgMembersList(List<IUserRelationship> friends, List<IUserRelationship> groupUserList)
        {
            if (friendGameObjectList != null && friendGameObjectList.Count > 0)
            {
                foreach (AddressBookContactChooseItemController item in friendGameObjectList)
                {
                    Destroy(item.gameObject);
                }
                friendGameObjectList.Clear();
            }
           

            // Next is enabled once per existing member, so an empty group leaves its interactable
            // state unchanged here.
            foreach (var user in groupUserList)
            {
                addressBookDetailAreaEditChatMemberListController.addChatMember(user);
                addressBookNewGroupChatView.SetCreateChatGroupNextButtonInteractable(true);
            }


            foreach (var friend in friends)
            {
                var newFriendItemGameObject = addressBookNewGroupChatView.AddFriend(friend);
                if (newFriendItemGameObject != null)
                {
                    var chooseItemController = newFriendItemGameObject.GetComponent<AddressBookContactChooseItemController>();
                    if (chooseItemController != null)
                    {
                        chooseItemController.selectedCallback = OnUserSelected;
                        chooseItemController.deselectedCallback = OnUserUnSelected;
                        chooseItemController.SetUser(friend, true, true);
                        friendGameObjectList.Add(chooseItemController);
                        // Set Default
                        foreach (IUserRelationship user in groupUserList) {
                            if (friend.PreferredUsername.Equals(user.PreferredUsername)) {
                                // Checking the button marks the row as chosen, not only its
                                // background.
                                chooseItemController.setCheckedButton();
                                break;
                            }
                                
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the user only if a row with the same PreferredUsername is shown; when addChatMember
        /// returns false, the Next button is left as it was.
        /// </summary>
        private void OnUserSelected(IUserRelationship user)
        {
            Debug.Log($"[AddressBookNewGroupChatController][OnUserSelected] Select user {user.PreferredUsername.GetHideString()}");
            foreach (var groupChatMember in friendGameObjectList)
            {
                if (groupChatMember.GetUserPreferredName() == user.PreferredUsername)
                {
                    if (!addressBookDetailAreaEditChatMemberListController.addChatMember(user)) {
                        break;
                    }
                    addressBookNewGroupChatView.SetCreateChatGroupNextButtonInteractable(true);
                    break;
                }
            }
        }

        /// <summary>
        /// Removes the member only when a matching row exists, then disables Next once the member
        /// list is empty.
        /// </summary>
        public void OnUserUnSelected(IUserRelationship user)
        {
            Debug.Log($"[AddressBookNewGroupChatController][OnUserUnSelected] Unselect user {user.PreferredUsername.GetHideString()}");
            foreach (var groupChatMember in friendGameObjectList)
            {
                if (groupChatMember.GetUserPreferredName() == user.PreferredUsername)
                {
                    addressBookDetailAreaEditChatMemberListController.removeChatMember(user);
                    break;
                }
            }

            if (addressBookDetailAreaEditChatMemberListController.getChatMemberCount() == 0)
            {
                addressBookNewGroupChatView.SetCreateChatGroupNextButtonInteractable(false);
            }
        }

        /// <summary>
        /// Only checks the matching row visually; the member list itself is not changed.
        /// </summary>
        public void setUserSelected(IUserRelationship user)
        {
            foreach (var groupChatMember in friendGameObjectList)
            {
                if (groupChatMember.GetUserPreferredName() == user.PreferredUsername)
                {
                    groupChatMember.setCheckedButton();
                    break;
                }
            }
        }

        /// <summary>
        /// Unchecks the matching row without removing the member; the count check reads whatever
        /// the member-list controller holds at call time.
        /// </summary>
        public void setUserUnSelected(IUserRelationship user)
        {
            foreach (var groupChatMember in friendGameObjectList)
            {
                if (groupChatMember.GetUserPreferredName() == user.PreferredUsername)
                {
                    groupChatMember.setUncheckedButton();
                    break;
                }
            }

            if (addressBookDetailAreaEditChatMemberListController.getChatMemberCount() == 0) {
                addressBookNewGroupChatView.SetCreateChatGroupNextButtonInteractable(false);
            }    
        }
        
        /// <summary>
        /// theChat is ignored in create mode; an empty selection only logs and opens nothing.
        /// </summary>
        public void OnStartAGroupChatNextButtonPress(IChat theChat, List<IUserRelationship> selectedUsers)
        {
            if (selectedUsers.Count > 0)
            {
                checkChatGroupHasSameMembers(selectedUsers, OnCheckChatGroupHasSameMembersCompleted);
            }
            else
            {
                Debug.Log($"[AddressBookNewGroupChatController][OnStartAGroupChatNextButtonPress] selectedUsers.Count <= 0");
            }
        }
        
        /// <summary>
        /// findChatItemList is not used here, and a match only logs, so a new group is created only
        /// when no match is reported.
        /// </summary>
        private void OnCheckChatGroupHasSameMembersCompleted(bool findSameMembers,
            List<KeyValuePair<string, AddressBookChatItemController>> findChatItemList,
            List<IUserRelationship> selectedMembers)
        {
            if (!findSameMembers)
            {
                Debug.Log($"[AddressBookNewGroupChatController][OnCheckChatGroupHasSameMembersCompleted] Has not find same members, create the group.");
                createNewChatGroup(selectedMembers);
            } 
            else
            {
                Debug.Log($"[AddressBookNewGroupChatController][OnCheckChatGroupHasSameMembersCompleted] Open the existed group");
            }
        }
        
        /// <summary>
        /// StopCoroutine with the stored enumerator halts the earlier check, so only the latest
        /// press delivers a callback.
        /// </summary>
        private void checkChatGroupHasSameMembers(List<IUserRelationship> selectedMemberList, System.Action<bool, List<KeyValuePair<string, AddressBookChatItemController>>, List<IUserRelationship>
        > completedCallback) {
            if(checkChatGroupHasSameMembersCoroutine != null)
                StopCoroutine(checkChatGroupHasSameMembersCoroutine);

            checkChatGroupHasSameMembersCoroutine = DoCheckChatGroupHasSameMembersCoroutine(selectedMemberList, completedCallback);
            StartCoroutine(checkChatGroupHasSameMembersCoroutine);
        }

        private IEnumerator DoCheckChatGroupHasSameMembersCoroutine(List<IUserRelationship> selectedMemberList, System.Action<bool, List<KeyValuePair<string, AddressBookChatItemController>>, List<IUserRelationship>
        > completedCallback) {
            // Yielding null defers the callback to the next frame instead of running it inside the
            // button press.
            yield return null;
            bool findSameMembers = false;
            List<KeyValuePair<string, AddressBookChatItemController>> findChatItemList =
                new List<KeyValuePair<string, AddressBookChatItemController>>();
            // As written, findSameMembers stays false and the list stays empty, so the completion
            // handler always goes on to createNewChatGroup.
            completedCallback?.Invoke(findSameMembers, findChatItemList, selectedMemberList);
        }
        
        /// <summary>
        /// Builds a default group name by joining member names with ", " until the next name would
        /// reach MAX_TAG_NAME_LENGTH, then opens the naming dialog with it prefilled.
        /// </summary>
        private void createNewChatGroup(List<IUserRelationship> selectedUserList)
        {
            Debug.Log($"[AddressBookNewGroupChatController][createNewChatGroup]");
            
            string chatName = "";
            for (int i = 0; i < selectedUserList.Count; i++)
            {
                // Trace with names of 12, 10 and 8 characters: 0+12+1=13 fits, giving length 14;
                // 14+10+1=25 fits, giving 26; 26+8+1=35 does not fit, so the third name is cut
                // below. The last name that fits gets no separator, and an empty list leaves the
                // name empty.
                if (chatName.Length + selectedUserList[i].Name.Length + 1 < MAX_TAG_NAME_LENGTH)
                {
                    chatName += selectedUserList[i].Name + ((i + 1 >= selectedUserList.Count)? "" : ", ");
                }
                else
                {
                    Debug.Log($"[AddressBookNewGroupChatController][createNewChatGroup] chat group: {chatName}, add: {selectedUserList[i].Name}");
                    // After every fitting append the name is at most 30 characters, so the excess
                    // never exceeds the name's length and Substring never gets a negative length;
                    // in the trace above 26+8-30=4 characters are kept, for a total of 30.
                    int exceedCharCount = Math.Max(0, chatName.Length + selectedUserList[i].Name.Length - MAX_TAG_NAME_LENGTH);
                    Debug.Log($"[AddressBookNewGroupChatController][createNewChatGroup] exceed char count: {exceedCharCount}");
                    string addName = selectedUserList[i].Name.Substring(0,
                        selectedUserList[i].Name.Length - exceedCharCount);
                    chatName += addName;
                    break;
                }
            }
            
            // Passes localization keys, the default name and the limit; OK continues to
            // OnChatGroupNamingOkButtonPress and Cancel to OnChatNamingCancelButtonPress.
            addressBookDialogManager.OpenEditChatNameDialogDialog(
                "STRING_AddressBook2_Chat_Dialog_Group_Edit_Name_Title", 
                "STRING_AddressBook_Chat_Dialog_Group_Create_Message", 
                "STRING_AddressBook2_Chat_Dialog_Group_Edit_Name_Save_Btn", 
                "STRING_AddressBook2_Chat_Dialog_Group_Edit_Name_Cancel_Btn", 
                "STRING_AddressBook2_Chat_Dialog_Group_Edit_Name_Exceed_Limit",
                "STRING_AddressBook2_Chat_Dialog_Group_Edit_Name_Warning",
                chatName, 
                MAX_TAG_NAME_LENGTH,
                OnChatGroupNamingOkButtonPress,
                OnChatNamingCancelButtonPress);
        }
        
        /// <summary>
        /// Reads the members again from the member-list controller at OK time rather than reusing
        /// the list passed to createNewChatGroup.
        /// </summary>
        public void OnChatGroupNamingOkButtonPress(string chatGroupName)
        {
            createChatGroup(chatGroupName, addressBookDetailAreaEditChatMemberListController.getSelectdChatMembers());
        }
        
        /// <summary>
        /// Cancel leaves the picker and the member selection untouched.
        /// </summary>
        public void OnChatNamingCancelButtonPress()
        {
        }
        
        /// <summary>
        /// Switches to the result layout, sends the create request with a loading screen, and on
        /// success opens the new chat in the detail area.
        /// </summary>
        public void createChatGroup(string chatGroupName, List<IUserRelationship> theUsers)
        {
            targetGroupChatName = chatGroupName;
            addressBookNewGroupChatView.StartAGroupChatSuccessfulUI();
            addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
            
            Debug.Log($"[AddressBookNewGroupChatController][createChatGroup] {targetGroupChatName}");
            // The UI has already been switched when an empty list is rejected here, and no request
            // is sent.
            if (theUsers.Count <= 0)
            {
                Debug.LogError($"[AddressBookNewGroupChatController][createChatGroup] User count unexpected.");
                return;
            }
            
            // Copies the members into an array because CreateGroupChat takes an array.
            IUserRelationship[] users = new IUserRelationship[theUsers.Count];
            for (int i = 0; i < theUsers.Count; i++)
            {
                users[i] = theUsers[i];
            }

            // Resets the panel's static active chat page to the chat list before the request goes
            // out.
            NORVATECPanelAddressBookController.CurrentActiveChatPage = NORVATECPanelAddressBookController.ActiveChatPage.ChatList;
            addressBookDetailAreaView.EnableLoadingScreen(NORVATECPanelAddressBookController.ActiveTab.Chat);
            Debug.Log($"[AddressBookNewGroupChatController][createChatGroup] GroupName:{chatGroupName.GetHideString()}, user counts:{theUsers.Count}");
            // The chosen name is passed for two parameters, and the current Unix time in
            // milliseconds is sent with the request.
            VRMeetingAddressBookDataManager.instance.CreateGroupChat(chatGroupName, 
                chatGroupName, 
                users,
                DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                OnCreateGroupChatSuccess,
                OnCreateGroupChatFail);
            
            
            // Local function capturing chatGroupName; after the result UI finishes, it shows the
            // chat view and opens the returned chat.
            void OnCreateGroupChatSuccess(FriendGraphSession session, long requestTime, IChat response)
            {
                Debug.Log($"[AddressBookNewGroupChatController][createChatGroup][OnCreateGroupChatSuccess] GroupName:{chatGroupName.GetHideString()}");
                addressBookDetailAreaView.EnableCreateGroupChatRequestResultUI(() =>
                {
                    addressBookDetailAreaView.EnableChatViewUI(NORVATECPanelAddressBookController.ActiveTab.Chat);
                    addressBookDetailAreaRsrChatController.SetChat(NORVATECPanelAddressBookController.ActiveTab.Chat, response, IsMutedChat(response.TargetIri), "", false);
                });
            }

            // On failure the loading screen is replaced by the empty-chat view with a localized
            // title.
            void OnCreateGroupChatFail(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.Log($"[AddressBookNewGroupChatController][createChatGroup][OnCreateGroupChatFail] GroupName: {chatGroupName.GetHideString()}, Msg = {errorResponse.Msg}");
                addressBookDetailAreaView.EnableEmptyChatUI("STRING_AddressBook_Chat_DetailEmpty_Title");
            }
        }

        /// <summary>
        /// Returns false for any IRI, so a newly created chat always opens unmuted.
        /// </summary>
        private bool IsMutedChat(string theChatIri)
        {
            return false;
        }
        
        /// <summary>
        /// Diffs the chat's current members against the edited list by PreferredUsername. For
        /// example, {a,b,c} edited to {b,c,d} removes a and adds d, with one request per removal
        /// and one batched request for all additions.
        /// </summary>
        public void OnEditChatGroupMembersUpdateButtonPress(IChat theCurrentChat, List<IUserRelationship> theEditedUsers)
        {
            List<IUserRelationship> originalUsers = new List<IUserRelationship>();
            // Copies the member data so the diff works on a fixed list.
            originalUsers.AddRange(theCurrentChat.Member.Data);
            
            List<IUserRelationship> removeUsers = new List<IUserRelationship>();
            List<IUserRelationship> addUsers = new List<IUserRelationship>();
            // Each original member missing from the edited list is scheduled for removal.
            foreach (IUserRelationship originalUser in originalUsers)
            {
                if (!theEditedUsers.Exists(x => x.PreferredUsername == originalUser.PreferredUsername))
                {
                    removeUsers.Add(originalUser);
                }
            }

            // Each edited member missing from the original list is scheduled for addition.
            foreach (IUserRelationship editedUser in theEditedUsers)
            {
                if (!originalUsers.Exists(x => x.PreferredUsername == editedUser.PreferredUsername))
                {
                    addUsers.Add(editedUser);
                }
            }

            foreach (IUserRelationship originalUser in originalUsers)
            {
                Debug.Log("[AddressBookNewGroupChatController][OnEditChatGroupMembersUpdateButtonPress] originalUser: " + originalUser.Name);
            }
            
            foreach (IUserRelationship editedUser in theEditedUsers)
            {
                Debug.Log("[AddressBookNewGroupChatController][OnEditChatGroupMembersUpdateButtonPress] editedUser: " + editedUser.Name);
            }
            
            foreach (IUserRelationship user in removeUsers)
            {
                Debug.Log("[AddressBookNewGroupChatController][OnEditChatGroupMembersUpdateButtonPress] Remove: " + user.Name);
            }
            
            foreach (IUserRelationship user in addUsers)
            {
                Debug.Log("[AddressBookNewGroupChatController][OnEditChatGroupMembersUpdateButtonPress] Add: " + user.Name);
            }

            // The UI switches to the result layout before any request is sent.
            addressBookNewGroupChatView.StartAGroupChatSuccessfulUI();
            addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
            
            // Removals are sent one request each, without waiting for earlier ones, so each
            // completion below fires separately.
            foreach (IUserRelationship user in removeUsers)
            {
                Debug.Log("[AddressBookNewGroupChatController][remove user] " + user.Name);
                VRMeetingAddressBookDataManager.instance.RemoveGroupChatMember(theCurrentChat, user,
                    DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                    OnRemoveMemberCompleted,
                    OnRemoveMemberFailed);
            }

            // Logs the per-user outcome lists, then shows the result UI followed by the chat view;
            // this runs once for each removal request.
            void OnRemoveMemberCompleted(FriendGraphSession session, long requestTime, IGroupChatMemberResponse response)
            {
                string duplicateUsers = ParseListResult(response.Duplicate);
                string failUsers = ParseListResult(response.Fail);
                string successUsers = ParseListResult(response.Success);
                Debug.Log("[AddressBookNewGroupChatController][OnRemoveMemberComplete] Success:" + successUsers + ", Fail:" + failUsers + ", Duplicate:" + duplicateUsers);
                addressBookDetailAreaView.EnableIviteGroupChatMemberRequestResultUI(() =>
                {
                    addressBookDetailAreaView.EnableChatViewUI(NORVATECPanelAddressBookController.ActiveTab.Chat);
                });
            }

            // A failed removal is only logged, and no UI change follows.
            void OnRemoveMemberFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.Log($"[AddressBookNewGroupChatController][OnRemoveMemberFailed] {requestTime}");
            }

            // The loading screen is shown only when users are being added; a removal-only edit
            // shows none here.
            if (addUsers.Count > 0)
            {
                addressBookDetailAreaView.EnableLoadingScreen(NORVATECPanelAddressBookController.ActiveTab.Chat);
                Debug.Log($"[AddressBookNewGroupChatController][OnEditChatGroupMembersUpdateButtonPress] user counts:{addUsers.Count}");
                VRMeetingAddressBookDataManager.instance.CreateGroupChatMember(theCurrentChat, addUsers.ToArray(), 
                    DateTimeOffset.Now.ToUnixTimeMilliseconds(), 
                    OnInvteUserToGroupSuccess, 
                    OnInvteUserToGroupFail);
            }

            // After the result UI finishes, the chat view is shown.
            void OnInvteUserToGroupSuccess(FriendGraphSession session, long requestTime, IGroupChatMemberResponse response)
            {
                Debug.Log($"[AddressBookNewGroupChatController][OnEditChatGroupMembersUpdateButtonPress][OnInvteUserToGroupSuccess] Success. GroupName:{theCurrentChat.Name.GetHideString()}");
                addressBookDetailAreaView.EnableIviteGroupChatMemberRequestResultUI(() =>
                {
                    addressBookDetailAreaView.EnableChatViewUI(NORVATECPanelAddressBookController.ActiveTab.Chat);
                });
            }

            // A failed addition skips the result UI and goes straight back to the chat view.
            void OnInvteUserToGroupFail(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.Log($"[AddressBookNewGroupChatController][OnEditChatGroupMembersUpdateButtonPress][OnInvteUserToGroupFail] Fail. GroupName: {theCurrentChat.Name.GetHideString()}");
                addressBookDetailAreaView.EnableChatViewUI(NORVATECPanelAddressBookController.ActiveTab.Chat);
            }
        }

        /// <summary>
        /// Joins values with ", " and no trailing separator, so ["a","b"] gives "a, b" and an empty
        /// list gives "".
        /// </summary>
        private string ParseListResult(List<string> values)
        {
            string result = "";

            for (int i = 0; i < values.Count; i++)
            {
                result += values[i] + ((i + 1 >= values.Count) ? "" : ", ");
            }

            return result;
        }
    }
}
