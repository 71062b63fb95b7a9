/*
 * Lists existing group chats as pressable rows and reports which one the user picks.
 * addExistChatGroup destroys the previous rows before spawning new ones, so each call shows only
 * the chats it is given.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    /// <summary>The group chats that have the picked members already: continue in one of them, or cancel.</summary>
    public class AddressBookExistChatGroupItemListController : MonoBehaviour
    {
        [SerializeField] private Transform chatGroupItemSpawnRoot;
        [SerializeField] private GameObject chatGroupItemPrefab;

        public Action<KeyValuePair<string, AddressBookChatItemController>> continueButtonCallback;
        public Action cancelButtonCallback;

        private readonly List<GameObject> chatGroupItems = new List<GameObject>();

        public void addExistChatGroup(List<KeyValuePair<string, AddressBookChatItemController>> chatItems)
        {
            foreach (GameObject item in chatGroupItems)
            {
                Destroy(item);
            }
            chatGroupItems.Clear();
            foreach (KeyValuePair<string, AddressBookChatItemController> chatItem in chatItems)
            {
                GameObject item = Instantiate(chatGroupItemPrefab, chatGroupItemSpawnRoot);
                // The row's first TextMeshProUGUI among its children shows the chat's name.
                item.GetComponentInChildren<TextMeshProUGUI>().text = chatItem.Value.ChatName;
                // The callback field is read at press time, so a callback assigned after the rows
                // are built still receives the chosen pair with its key.
                item.GetComponent<InteractButton>().OnPressedUpEvent.AddListener(() => continueButtonCallback?.Invoke(chatItem));
                chatGroupItems.Add(item);
            }
        }

        public void OnCancelButtonPress()
        {
            // Only reports the press; this list does not hide itself or clear its rows.
            cancelButtonCallback?.Invoke();
        }
    }
}
