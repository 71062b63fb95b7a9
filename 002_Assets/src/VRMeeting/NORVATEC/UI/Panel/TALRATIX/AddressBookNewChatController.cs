/*
 * Entry point for the new-chat flow of the address book. It forwards button presses and page
 * switches to the new-chat view and the chat list view it is wired to. Each entry sets the shared
 * static active-chat page before changing the view. On enable it refreshes the view's localized
 * text and then calls SetCallbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

using UniRx;
using UniRx.Triggers;
using VRMeeting.Menu.InteractionMenu;

using VRMeeting.Events.NORVATEC;
using TMPro;
using UniTask = Cysharp.Threading.Tasks.UniTask;
using FriendGraph;
using VRMeeting.AvatarPlatform.CustomerService;
using VRMeeting.AddressBook;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    public class AddressBookNewChatController : MonoBehaviour
    {
        [SerializeField] private AddressBookChatListView addressBookChatListView;

        [SerializeField] private AddressBookNewChatView addressBookNewChatView;

        public Action backButtonCallback = null;
        IEnumerator checkChatGroupHasSameMembersCoroutine;

        #region Monobehavoiur

        void OnEnable()
        {
            addressBookNewChatView.ChangeLanguage();
            SetCallbacks();
        }

        public void SetCallbacks()
        {
        }

        public void ClearCallbacks()
        {
        }

        private void OnDisable()
        {
        }

        #endregion Monobehavoiur

        #region Dispatched Events

        /// <summary>
        /// Only a language change refreshes the view's text; any other setting id falls through to
        /// the empty default.
        /// </summary>
        private void OnLanguageSettingsChanged(NORVATECSettingsChangedEvent theEvent)
        {
            switch (theEvent.settingItemId)
            {
                case (SettingsItemId.Language):
                    addressBookNewChatView.ChangeLanguage();
                    break;
                default:
                    break;
            }
        }

        #endregion Dispatched Events

        #region StartChat


        public void EnableStartChatUIs()
        {
            NORVATECPanelAddressBookController.CurrentActiveChatPage = NORVATECPanelAddressBookController.ActiveChatPage.ChatNewChat;
            // The view only compares this count against zero, so 5 here and 4 in
            // OnNewChatButtonPress both hide the empty-chat logo.
            addressBookNewChatView.EnableStartAChatUI(5, true);
        }

        public void DisableStartChatUIs()
        {
            NORVATECPanelAddressBookController.CurrentActiveChatPage = NORVATECPanelAddressBookController.ActiveChatPage.ChatNewChat;
            addressBookNewChatView.DisableStartAChatUI();
        }

        public void OnNewChatButtonPress()
        {
            Debug.Log("[AddressBookNewChatController][OnNewChatButtonPress]");
            addressBookNewChatView.EnableStartAChatUI(4, true);
            addressBookChatListView.DisableChatListUI();
        }
        #endregion StartChat
    }
}
