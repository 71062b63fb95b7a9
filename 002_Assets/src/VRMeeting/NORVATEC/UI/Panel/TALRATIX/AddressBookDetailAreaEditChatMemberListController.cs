/*
 * Keeps the members picked for a chat in two places that stay in step: selectedMembers holds the
 * users in pick order, and memberItems maps each user's PreferredUsername to the chip the detail
 * view spawned for them. Every add, remove or clear ends in UpdateView, so the shown count and the
 * Next button's state match the list. Next hands the chat set by SetChat, plus a copy of the
 * picks, to NextButtonCallback.
 */
using System;
using System.Collections.Generic;
using FriendGraph;
using UnityEngine;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    /// <summary>The users picked for a new group chat or a group's new member list, each shown as a chip; Next hands them on.</summary>
    public class AddressBookDetailAreaEditChatMemberListController : MonoBehaviour
    {
        [SerializeField] private AddressBookDetailAreaView addressBookDetailAreaView;

        public Action<IChat, List<IUserRelationship>> NextButtonCallback;

        private IChat currentChat;
        private readonly List<IUserRelationship> selectedMembers = new List<IUserRelationship>();
        /// <summary>
        /// Keyed by PreferredUsername, which is also the duplicate check, so two users sharing that
        /// name count as one.
        /// </summary>
        private readonly Dictionary<string, GameObject> memberItems = new Dictionary<string, GameObject>();

        public void SetChat(IChat chat)
        {
            currentChat = chat;
        }

        /// <summary>
        /// Destroys every chip and empties both collections, dropping the count to 0, which
        /// disables Next; currentChat is kept.
        /// </summary>
        public void ClearItems()
        {
            foreach (GameObject item in memberItems.Values)
            {
                Destroy(item);
            }
            memberItems.Clear();
            selectedMembers.Clear();
            UpdateView();
        }

        /// <summary>Adds the user; false when they are picked already.</summary>
        public bool addChatMember(IUserRelationship user)
        {
            if (memberItems.ContainsKey(user.PreferredUsername))
            {
                return false;
            }
            selectedMembers.Add(user);
            GameObject item = addressBookDetailAreaView.AddUserChatItemMemberL(user);
            // The spawned chip must carry an AddressBookUserItemController, which is filled with
            // the same user.
            item.GetComponent<AddressBookUserItemController>().SetUser(user);
            memberItems.Add(user.PreferredUsername, item);
            UpdateView();
            return true;
        }

        public void removeChatMember(IUserRelationship user)
        {
            if (memberItems.TryGetValue(user.PreferredUsername, out GameObject item))
            {
                Destroy(item);
                memberItems.Remove(user.PreferredUsername);
                // Removes by username, so the list keeps matching the map.
                selectedMembers.RemoveAll(x => x.PreferredUsername == user.PreferredUsername);
                UpdateView();
            }
        }

        public int getChatMemberCount()
        {
            return selectedMembers.Count;
        }

        public List<IUserRelationship> getSelectdChatMembers()
        {
            // Returns a copy, so callers can change it without touching the picks.
            return new List<IUserRelationship>(selectedMembers);
        }

        private void UpdateView()
        {
            addressBookDetailAreaView.SetEditChatMemberListSelectCount(selectedMembers.Count);
            // Next can be pressed only with at least one member picked.
            addressBookDetailAreaView.SetGroupNextButtonInteractable(selectedMembers.Count > 0);
        }

        public void OnNextButtonPress()
        {
            NextButtonCallback?.Invoke(currentChat, getSelectdChatMembers());
        }
    }
}
