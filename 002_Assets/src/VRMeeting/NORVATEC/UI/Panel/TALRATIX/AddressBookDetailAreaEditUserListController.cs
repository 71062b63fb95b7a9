/*
 * Lists the signed-in user's friends as choosable rows and tracks which ones are toggled on,
 * matching users by PreferredUsername throughout. SetTargetUsersGrayedOut acts only on rows
 * already spawned, so it has to follow SpawnFriendUserItems. Confirm and cancel both hide this
 * object before calling back, and confirm passes the chat with a copy of the picks.
 */
using System;
using System.Collections.Generic;
using FriendGraph;
using UnityEngine;
using VRMeeting.AddressBook;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    /// <summary>Friends to pick (those in the group already grayed out), confirmed into the chat or cancelled.</summary>
    public class AddressBookDetailAreaEditUserListController : MonoBehaviour
    {
        [SerializeField] private Transform friendItemSpawnRoot;
        [SerializeField] private GameObject friendItemPrefab;

        public Action cancelButtonCallback;
        public Action<IChat, List<IUserRelationship>> confirmButtonCallback;

        private IChat currentChat;
        private readonly List<IUserRelationship> selectedUsers = new List<IUserRelationship>();
        private readonly List<AddressBookContactChooseItemController> friendItems = new List<AddressBookContactChooseItemController>();

        public void ResetData()
        {
            // Clears the chat, the picks and every spawned row, but not the callbacks.
            currentChat = null;
            selectedUsers.Clear();
            foreach (AddressBookContactChooseItemController item in friendItems)
            {
                Destroy(item.gameObject);
            }
            friendItems.Clear();
        }

        public void SetChat(IChat chat)
        {
            currentChat = chat;
        }

        public void SpawnFriendUserItems()
        {
            // Activates the list first; new rows are added to any already present, so ResetData is
            // what empties it before a fresh spawn.
            gameObject.SetActive(true);
            foreach (IUserRelationship friend in VRMeetingAddressBookDataManager.instance.FriendList)
            {
                AddressBookContactChooseItemController item = Instantiate(friendItemPrefab, friendItemSpawnRoot).GetComponent<AddressBookContactChooseItemController>();
                item.name = "Friend_" + friend.PreferredUsername;
                // Rows report presses to OnUserSelected, which does the toggling.
                item.selectedCallback = OnUserSelected;
                item.SetUser(friend, true, true);
                friendItems.Add(item);
            }
        }

        /// <summary>The users already in the chat cannot be picked.</summary>
        public void SetTargetUsersGrayedOut(List<IUserRelationship> users)
        {
            foreach (AddressBookContactChooseItemController item in friendItems)
            {
                // Matching rows are not only grayed: their collider is turned off and the row is
                // hidden.
                if (users.Exists(x => x.PreferredUsername == item.GetUserPreferredName()))
                {
                    item.EnableCollider(false);
                    item.gameObject.SetActive(false);
                }
            }
        }

        private void OnUserSelected(IUserRelationship user)
        {
            AddressBookContactChooseItemController item = friendItems.Find(x => x.GetUserPreferredName() == user.PreferredUsername);
            // Works as a toggle: a user not yet picked is added, a picked one is removed, and the
            // row's background follows. Example: pressing the same friend twice leaves the picks
            // as they were, with the background off.
            bool selected = !selectedUsers.Exists(x => x.PreferredUsername == user.PreferredUsername);
            if (selected)
            {
                selectedUsers.Add(user);
            }
            else
            {
                selectedUsers.RemoveAll(x => x.PreferredUsername == user.PreferredUsername);
            }
            item.ShowSelectedBackground(selected);
        }

        public void OnConfirmButtonPress()
        {
            gameObject.SetActive(false);
            // Passes a copy, so a later ResetData does not empty the list the callback received.
            confirmButtonCallback?.Invoke(currentChat, new List<IUserRelationship>(selectedUsers));
        }

        public void OnCancelButtonPress()
        {
            gameObject.SetActive(false);
            cancelButtonCallback?.Invoke();
        }
    }
}
