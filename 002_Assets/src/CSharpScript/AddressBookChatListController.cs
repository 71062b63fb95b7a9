/*
 * Keeps the address book's chat list in step with the friend graph and drives the chat detail,
 * group creation and member editing screens from it. Chat rows live in a dictionary keyed by each
 * chat's TargetIri, and event bus handlers add, refresh, reorder or drop rows as chats, notes and
 * nicknames change. A full rebuild runs in a coroutine only when the data manager reports a newer
 * chat retrieval time than the last one this controller used. The local muted list is refetched
 * from the data manager before rows are drawn and after every mute or unmute, and IsMutedChat
 * reads it. Group creation first scans the existing rows for a group with exactly the selected
 * members, then offers either those groups or a naming dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using FriendGraph;
using FriendGraph.Model;
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.Events.FriendGraph;
using VRMeeting.Events.NORVATEC;
using VRMeeting.AddressBook;
using VRMeeting.SyncUiObj;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    /// <summary>
    /// Lives on a scene object and is wired to its views and detail-area controllers through
    /// serialized fields. It listens to the event bus only while enabled.
    /// </summary>
    public class AddressBookChatListController : MonoBehaviour
    {
        /// <summary>
        /// Every serialized reference below is used without a null check except the scroll bar
        /// collider helper, so each one must be assigned in the scene.
        /// </summary>
        [SerializeField]
        private AddressBookDialogManager addressBookDialogManager;
        [SerializeField]
        private AddressBookNewChatController addressBookNewChatController;
        [SerializeField]
        private AddressBookNewChatView addressBookNewChatView;
        [SerializeField]
        private AddressBookChatListView addressBookChatListView;
        [SerializeField]
        private AddressBookNewGroupChatController AddressBookNewGroupChatController;
        [SerializeField]
        private AddressBookNewGroupChatView addressBookNewGroupChatView;
        
        [SerializeField]
        private AddressBookDetailAreaView addressBookDetailAreaView;
        [SerializeField]
        private PDSUGUIScrollBarBoxColliderSizeHelper chatListScrollBarBoxColliderSizeHelper;
        [SerializeField]
        private AddressBookDetailAreaProfileController addressBookDetailAreaProfileController;
        [SerializeField]
        private AddressBookDetailAreaChatController addressBookDetailAreaChatController;
        [SerializeField]
        private AddressBookDetailAreaRsrChatController addressBookDetailAreaRsrChatController;
        [SerializeField]
        private AddressBookDetailAreaEditUserListController addressBookDetailAreaEditUserListController;
        [SerializeField]
        private AddressBookDetailAreaUsersListController addressBookDetailAreaUsersListController;
        [SerializeField]
        private AddressBookDetailAreaEditChatMemberListController addressBookDetailAreaEditChatMemberListController;
        [SerializeField]
        private AddressBookDetailAreaFriendFriendsListController addressBookDetailAreaFriendFriendsListController;
        [SerializeField]
        private AddressBookDetailAreaEditNickNameController addressBookDetailAreaEditNickNameController;
        [SerializeField]
        private AddressBookExistChatGroupItemListController addressBookExistChatGroupItemListController;
        [SerializeField]
        private AddressBookMultipleInviteController addressBookMultipleInviteController;
        
        /// <summary>
        /// Holds one row per chat, keyed by the chat's TargetIri. For a private chat this code uses
        /// the other user's Iri as the key. A key is added only when a row is created and is
        /// removed on hide, on removal events or by ClearChatList.
        /// </summary>
        private Dictionary<string, AddressBookChatItemController> iriAndChatItemDictionary = new Dictionary<string, AddressBookChatItemController>();
        /// <summary>
        /// Gets a false entry for each chat iri the first time a row is made for it. Existing
        /// entries are never overwritten, and entries are not removed when rows go away.
        /// </summary>
        private Dictionary<string, bool> iriAndChatGroupInvitedState = new Dictionary<string, bool>();
        
        /// <summary>
        /// Reset to empty each time the chat list is enabled.
        /// </summary>
        private string currentSearchKeyword = "";
        /// <summary>
        /// Filled by createNewChatGroup with a name built from the selected members, then
        /// overwritten with the final name in createChatGroup.
        /// </summary>
        private string targetGroupChatName = "";
        /// <summary>
        /// Chat now shown in the detail area from the list. It is cleared when the list is disabled
        /// or group creation starts, and OnChatSelected uses it to ignore a second tap on the same
        /// row.
        /// </summary>
        private IChat currentSelectedChat;
        /// <summary>
        /// Unix milliseconds of the manager's last chat retrieval that this list was built from.
        /// Zero means no build has happened yet, so the first UpdateChatList always rebuilds.
        /// </summary>
        private long lastUpdateChatListTime = 0L;
        /// <summary>
        /// Handle of the list-building coroutine, kept so a new build can stop the running one. It
        /// keeps its value after the coroutine ends.
        /// </summary>
        private IEnumerator generateChatListCoroutine = null;
        /// <summary>
        /// Cleared whenever a member-picking page opens. It is passed as the highlight keyword when
        /// the friend list is shown.
        /// </summary>
        private string currentSearchFriendsKeyword = "";
        private bool isSearching = false;
        private List<IChat> searchPrivateChatResult = new List<IChat>();
        private List<IChat> searchGroupChatResult = new List<IChat>();
        private List<IChat> searchChatNotesResult = new List<IChat>();
        private List<MixedChat> mixedSearchResult = new List<MixedChat>();
        /// <summary>
        /// Muted chats last returned by the data manager. The list is replaced as a whole after
        /// each fetch and is read by IsMutedChat.
        /// </summary>
        private List<FriendGraph.Model.Chat> localMutedChatList = new List<FriendGraph.Model.Chat>();
        private List<AddressBookChatItemController> searchResultItemList = new List<AddressBookChatItemController>();
        /// <summary>
        /// Friend picker rows currently spawned. Each ShowFriendList call and DisableChatList
        /// destroy them and empty the list.
        /// </summary>
        private List<AddressBookContactChooseItemController> friendGameObjectList = new List<AddressBookContactChooseItemController>();
        /// <summary>
        /// Longest group name in characters. It is passed to both name dialogs and caps the name
        /// built automatically from member names.
        /// </summary>
        private const int MAX_TAG_NAME_LENGTH =  30;
        private IEnumerator generateSearchResultCoroutine;
        private IEnumerator generateFilterFriendListByKeywordCoroutine;
        /// <summary>
        /// Handle of the duplicate-group scan, kept so a newer scan stops an older one before
        /// starting.
        /// </summary>
        private IEnumerator checkChatGroupHasSameMembersCoroutine;
        /// <summary>
        /// Raised after any change that adds, moves or redraws rows, and on scroll. The scroll
        /// handlers also stamp the time in lastUpdateItemColliderTime.
        /// </summary>
        private bool isNeedUpdateItemsCollider = false;
        private float lastUpdateItemColliderTime = 0f;
        private const float updateItemColliderPeriod = 0.5f;
        /// <summary>
        /// Invoked after a one-to-one chat has been opened from the start-a-chat page.
        /// </summary>
        public Action startChatCallback;
        
        /// <summary>
        /// Puts the list view into its default layout once, before the first enable.
        /// </summary>
        private void Awake()
        {
            this.addressBookChatListView.EnableDefaultView();
        }

        /// <summary>
        /// Refreshes the texts for the current language and subscribes each handler. OnDisable
        /// unsubscribes the same seven, so events stop while the object is inactive.
        /// </summary>
        void OnEnable()
        {
            addressBookChatListView.ChangeLanguage();
            EventBus.StartListeningEvent<FriendGraphChatsChanged>(OnFriendGraphChatsChanged);
            EventBus.StartListeningEvent<FriendGraphChatUpdateEvent>(OnFriendGraphChatUpdateEvent);
            EventBus.StartListeningEvent<FriendGraphNoteChanged>(OnFriendGraphNoteChanged);
            EventBus.StartListeningEvent<VRMeeting.Events.NORVATEC.NORVATECSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StartListeningEvent<FriendGraphFriendListUpdateItem>(OnFriendGraphFriendListUpdateItem);
            EventBus.StartListeningEvent<FriendGraphChatListRefresh>(OnFriendGraphChatListRefresh);
            EventBus.StartListeningEvent<FriendGraphAutoRefresh>(OnFriendGraphAutoRefresh);
            
            // Callbacks are set again on each enable because other flows clear the detail
            // controller's callbacks and leave only the profile one.
            SetCallbacks();
        }

        /// <summary>
        /// Points the detail chat controller's buttons at this class. Private and group mute share
        /// one handler, since ToggleMuteChat decides from the muted list and not from the chat
        /// type.
        /// </summary>
        public void SetCallbacks()
        {
            addressBookDetailAreaRsrChatController.pressProfileCallback = OnPressProfileCallback;
            addressBookDetailAreaRsrChatController.pressMuteOrUnmuteCallback = OnPressMuteOrUnmuteCallback;
            addressBookDetailAreaRsrChatController.pressDeleteCallback = OnPressDeleteChatCallback;
            addressBookDetailAreaRsrChatController.pressGroupProfileCallback = OnPressGroupProfileCallback;
            addressBookDetailAreaRsrChatController.pressGroupMuteOrUnmuteCallback = OnPressMuteOrUnmuteCallback;
            addressBookDetailAreaRsrChatController.pressEditGroupNameCallback = OnPressEditGroupNameCallback;
            addressBookDetailAreaRsrChatController.pressLeaveGroupCallback = OnPressLeaveGroupCallback;
            addressBookDetailAreaRsrChatController.pressEditGroupMembersCallback = OnPressEditGroupMembersCallback;
        }

        /// <summary>
        /// Mirrors OnEnable one for one. A handler left subscribed would keep touching this object
        /// after it is disabled.
        /// </summary>
        void OnDisable()
        {
            EventBus.StopListeningEvent<FriendGraphChatsChanged>(OnFriendGraphChatsChanged);
            EventBus.StopListeningEvent<FriendGraphChatUpdateEvent>(OnFriendGraphChatUpdateEvent);
            EventBus.StopListeningEvent<FriendGraphNoteChanged>(OnFriendGraphNoteChanged);
            EventBus.StopListeningEvent<VRMeeting.Events.NORVATEC.NORVATECSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StopListeningEvent<FriendGraphFriendListUpdateItem>(OnFriendGraphFriendListUpdateItem);
            EventBus.StopListeningEvent<FriendGraphChatListRefresh>(OnFriendGraphChatListRefresh);
            EventBus.StopListeningEvent<FriendGraphAutoRefresh>(OnFriendGraphAutoRefresh);
        }

        /// <summary>
        /// Only a language change redraws the texts. All other settings events are ignored.
        /// </summary>
        private void OnLanguageSettingsChanged(VRMeeting.Events.NORVATEC.NORVATECSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                addressBookChatListView.ChangeLanguage();
            }
        }

        /// <summary>
        /// Opens the chat list page. It clears the keyword, shows the empty-history state from the
        /// rows already built and starts UpdateChatList, which may rebuild or just redraw. The
        /// create-group button is re-enabled only if friends exist.
        /// </summary>
        public void EnableChatList()
        {
            currentSearchKeyword = "";
            addressBookChatListView.EnableChatListUI();
            addressBookChatListView.EnableDefaultView();
            addressBookDetailAreaView.EnableEmptyChatUI("STRING_AddressBook_Chat_DetailEmpty_Title");
            // Uses the row count from before the refresh. UpdateChatList and
            // OnGenerateChatListCompleted set this state again once their data arrives.
            addressBookChatListView.SetEmptyChatHistoryUI(iriAndChatItemDictionary.Count == 0);
            addressBookChatListView.SetCreateGroupButtonVisible(false);
            UpdateCreateGroupChatButtonInteractable(true);
            UpdateChatList();
            // The page is marked as ChatList here. UpdateChatList's completion handler checks this
            // page and returns early when it differs.
            NORVATECPanelAddressBookController.CurrentActiveChatPage = NORVATECPanelAddressBookController.ActiveChatPage.ChatList;
            addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
        }

        /// <summary>
        /// Leaves the chat page. It drops the selection so the next tap on any row is handled, and
        /// destroys the friend picker rows. Chat rows stay alive for the next visit.
        /// </summary>
        public void DisableChatList()
        {
            currentSelectedChat = null;
            if (friendGameObjectList != null && friendGameObjectList.Count > 0)
            {
                foreach (AddressBookContactChooseItemController item in friendGameObjectList)
                {
                    Destroy(item.gameObject);
                }
                friendGameObjectList.Clear();
            }
            addressBookChatListView.DisableChatListUI();
            addressBookDetailAreaView.changeRightViewLayoutWidthForNormal();
        }

        /// <summary>
        /// Applies a batch from the friend graph. Removed chats have their rows hidden and
        /// forgotten, new chats get rows at the top, and chats already shown are refreshed. The
        /// whole list is redrawn only while it is visible.
        /// </summary>
        private void OnFriendGraphChatsChanged(FriendGraphChatsChanged theEvent)
        {
            Debug.Log($"[AddressBookChatListController][OnFriendGraphChatsChanged] removed:{theEvent.removedChats.Count}, new:{theEvent.newChats.Count}");
            // Chats without a row are skipped, so a removal for an unknown iri does nothing.
            foreach (IChat removedChat in theEvent.removedChats)
            {
                if (iriAndChatItemDictionary.ContainsKey(removedChat.TargetIri))
                {
                    iriAndChatItemDictionary[removedChat.TargetIri].SetChatSurvival(false);
                    iriAndChatItemDictionary[removedChat.TargetIri].gameObject.SetActive(false);
                    // The row is only deactivated and marked not surviving, and its GameObject is
                    // not destroyed. The survival flag is what UpdateChatList counts for the
                    // empty-history state.
                    iriAndChatItemDictionary.Remove(removedChat.TargetIri);
                }
            }

            // Walks the new chats backwards and moves each new row to the top. For new chats [X,
            // Y, Z], Z goes first, then Y above it, then X, so the top reads X, Y, Z in the
            // event's order.
            for (int i = theEvent.newChats.Count - 1; i >= 0; i--)
            {
                IChat newChat = theEvent.newChats[i];
                if (!iriAndChatItemDictionary.ContainsKey(newChat.TargetIri))
                {
                    AddressBookChatItemController newChatItem = GenerateChatItem(newChat);
                    if (newChatItem != null)
                    {
                        iriAndChatItemDictionary.Add(newChat.TargetIri, newChatItem);
                        newChatItem.transform.SetAsFirstSibling();

                        // Adds the invited flag only when none exists, so an iri seen before keeps
                        // its old value.
                        if (!iriAndChatGroupInvitedState.ContainsKey(newChat.TargetIri))
                        {
                            iriAndChatGroupInvitedState.Add(newChat.TargetIri, false);
                        }
                    }
                    else
                    {
                        Debug.LogError("[AddressBookChatListController][OnFriendGraphChatsChanged] Can't find item controller");
                    }
                }
                else
                {
                    // An existing row is refreshed only when its UpdatedTime is earlier than the
                    // current Unix milliseconds. The refresh also reactivates a row hidden by an
                    // earlier removal and marks it surviving again.
                    long now = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                    if (iriAndChatItemDictionary[newChat.TargetIri].UpdatedTime < now)
                    {
                        iriAndChatItemDictionary[newChat.TargetIri].SetChat(newChat, IsMutedChat(newChat.TargetIri));
                        iriAndChatItemDictionary[newChat.TargetIri].SetChatSurvival(true);
                        iriAndChatItemDictionary[newChat.TargetIri].gameObject.SetActive(true);
                    }
                }
            }

            // The redraw also refetches the muted list, so mute icons on new rows match the
            // server.
            if (addressBookChatListView != null && addressBookChatListView.IsChatListUiVisible())
            {
                UpdateChatList();
            }
        }

        /// <summary>
        /// Redraws one chat's row and any detail view now showing it. This runs for outside updates
        /// and for the events MuteChat and UnMuteChat raise themselves. Nothing happens while the
        /// list UI is hidden.
        /// </summary>
        private void OnFriendGraphChatUpdateEvent(FriendGraphChatUpdateEvent theEvent)
        {
            Debug.Log($"[AddressBookChatListController][OnFriendGraphChatUpdateEvent] Chat updated. chatIri:{theEvent.targetChat.TargetIri}");
            if (addressBookChatListView != null && addressBookChatListView.IsChatListUiVisible())
            {
                string chatIri = theEvent.targetChat.TargetIri;
                if (iriAndChatItemDictionary.ContainsKey(chatIri))
                {
                    // SetChat stores the new data and UpdateChatItemUi draws it. Both read the
                    // muted flag from the local list, which the mute flow refreshes before raising
                    // this event.
                    iriAndChatItemDictionary[chatIri].SetChat(theEvent.targetChat, IsMutedChat(theEvent.targetChat.TargetIri));
                    iriAndChatItemDictionary[chatIri].UpdateChatItemUi(IsMutedChat(theEvent.targetChat.TargetIri));
                }
                else
                {
                    Debug.LogError($"[AddressBookChatListController][OnFriendGraphChatUpdateEvent] Unexpect to handle iri:{chatIri}");
                }

                // The chat screen is updated only when it shows this same iri, so an update for
                // another chat leaves the open conversation alone.
                if (addressBookDetailAreaRsrChatController.CurrentChatIri == chatIri)
                {
                    addressBookDetailAreaRsrChatController.UpdateChat(theEvent.targetChat, IsMutedChat(theEvent.targetChat.TargetIri));
                }

                // The group member screen is updated too when it shows this chat. CurrentChat is
                // checked for null first because that screen may never have been opened.
                if (addressBookDetailAreaUsersListController.CurrentChat != null && addressBookDetailAreaUsersListController.CurrentChat.TargetIri == chatIri)
                {
                    addressBookDetailAreaUsersListController.UpdateChat(theEvent.targetChat);
                }

                isNeedUpdateItemsCollider = true;
            }
        }

        /// <summary>
        /// Handles a new note. If the chat has a row, a strictly newer note replaces the row's last
        /// note, adjusts the unread count and moves the row to the top. If there is no row, the
        /// chat is fetched from the server and a row is added.
        /// </summary>
        private void OnFriendGraphNoteChanged(FriendGraphNoteChanged theEvent)
        {
            Debug.Log($"[AddressBookChatListController][OnFriendGraphNoteChanged] Note changed. chatIri: {theEvent.chatIri}");
            if (iriAndChatItemDictionary.ContainsKey(theEvent.chatIri))
            {
                bool isSameChat = addressBookDetailAreaRsrChatController.CurrentChatIri == theEvent.chatIri;
                // Only notes created strictly later than the stored one count. A note with an
                // equal or older CreateTime, such as a repeat delivery, changes nothing.
                if (theEvent.note.CreateTime > iriAndChatItemDictionary[theEvent.chatIri].ChatNote.CreateTime)
                {
                    iriAndChatItemDictionary[theEvent.chatIri].ChatNote = theEvent.note;
                    // When the note belongs to the chat open in the detail area, the reader has
                    // already seen it. Unread drops to zero and the read marker moves to this
                    // note's Iri.
                    if (isSameChat)
                    {
                        iriAndChatItemDictionary[theEvent.chatIri].ChatReadStatus.UnreadCount = 0;
                        iriAndChatItemDictionary[theEvent.chatIri].ChatReadStatus.Iri = theEvent.note.Iri;
                    }
                    else
                    {
                        // Any other chat gains one unread, except system messages, whose sender
                        // and receiver are both the chat itself. Unread 2 becomes 3 for a user's
                        // note and stays 2 for a system one.
                        iriAndChatItemDictionary[theEvent.chatIri].ChatReadStatus.UnreadCount += IsSystemMessage(theEvent.chatIri, theEvent.note) ? 0 : 1;
                    }
                    iriAndChatItemDictionary[theEvent.chatIri].UpdateChatItemUi(IsMutedChat(theEvent.chatIri));
                    // Moves the row with the newest activity to the top of the list.
                    iriAndChatItemDictionary[theEvent.chatIri].transform.SetAsFirstSibling();
                    isNeedUpdateItemsCollider = true;
                }

            }
            else
            {
                // GetTargetChat adds the row when the server answers. It logs and adds nothing if
                // a row for that iri has appeared meanwhile.
                Debug.Log($"[AddressBookChatListController][OnFriendGraphNoteChanged] This chat doesn't exist in chat list. Get data from server.");
                GetTargetChat(theEvent.chatIri);
            }
        }


        /// <summary>
        /// Refetches the muted list and then either rebuilds all rows or only redraws them. A
        /// rebuild happens only when the data manager's LastRetrieveChatsTime is newer than the
        /// value recorded at the last rebuild. A failed fetch is logged and leaves the rows as they
        /// were.
        /// </summary>
        private void UpdateChatList()
        {
            VRMeetingAddressBookDataManager.instance.RetrieveMutedChats(0, 10, true, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
            onCompleted:(mutedChatList) =>
            {
                // Checked inside the callback because the user may have left the chat list page
                // while the request was pending.
                if (!NORVATECPanelAddressBookController.isChatPage(NORVATECPanelAddressBookController.ActiveChatPage.ChatList))
                {
                    return;
                }
                Debug.Log(string.Format("[AddressBookChatListController][UpdateChatList][onCompleted] mutedChatList.Count={0}", mutedChatList.Count));
                // The previous list object is cleared and then the field points at the list the
                // manager returned.
                localMutedChatList.Clear();
                localMutedChatList = mutedChatList;
                // Example: the last build recorded 1000 and the manager now reports 1500, so the
                // list is rebuilt and 1500 is stored. A later call that still sees 1500 only
                // redraws.
                if (lastUpdateChatListTime < VRMeetingAddressBookDataManager.instance.LastRetrieveChatsTime)
                {
                    Debug.Log($"[AddressBookChatListController][UpdateChatList] GenerateChatList...");
                    lastUpdateChatListTime = VRMeetingAddressBookDataManager.instance.LastRetrieveChatsTime;
                    addressBookChatListView.EnableListLoadingUI();
                    GenerateChatList(VRMeetingAddressBookDataManager.instance.ChatsList, OnGenerateChatListCompleted);
                }
                else
                {
                    // The redraw path counts surviving rows, because rows hidden by removal events
                    // stay in the dictionary. Only surviving rows decide the empty-history state.
                    int surVivalChatCount = 0;
                    foreach (KeyValuePair<string, AddressBookChatItemController> item in iriAndChatItemDictionary)
                    {
                        surVivalChatCount += item.Value.IsChatSurvival ? 1 : 0;
                        item.Value.UpdateChatItemUi(IsMutedChat(item.Value.ChatActorIri));
                    }
                    addressBookChatListView.SetEmptyChatHistoryUI(surVivalChatCount == 0);
                }
                isNeedUpdateItemsCollider = true;
            },
            
            onFailed:(response) =>
            {
                Debug.LogError("[AddressBookChatListController][UpdateChatList][onFailed]  Msg=" + response.Msg);
            }
            
            );
        }

        /// <summary>
        /// Runs when the build coroutine ends. It shows the list only if the Chat tab is still
        /// active, because the build spans many frames and the user may have switched tabs.
        /// </summary>
        private void OnGenerateChatListCompleted()
        {
            Debug.Log("[AddressBookChatListController][OnGenerateChatListCompleted]");
            if (NORVATECPanelAddressBookController.CurrentActiveTab == NORVATECPanelAddressBookController.ActiveTab.Chat)
            {
                addressBookChatListView.EnableChatListUI();
                // Unlike UpdateChatList's redraw path, this counts every row in the dictionary,
                // hidden ones included.
                addressBookChatListView.SetEmptyChatHistoryUI(iriAndChatItemDictionary.Count == 0);
                isNeedUpdateItemsCollider = true;
            }
            else
            {
                Debug.Log($"[AddressBookChatListController][OnGenerateChatListCompleted] current at {NORVATECPanelAddressBookController.CurrentActiveTab}");
            }
        }

        /// <summary>
        /// Destroys every row GameObject and empties the dictionary. The invited flags are kept.
        /// </summary>
        private void ClearChatList()
        {
            Debug.Log("[AddressBookChatListController][ClearChatList]");
            foreach (KeyValuePair<string, AddressBookChatItemController> item in iriAndChatItemDictionary)
            {
                Destroy(item.Value.gameObject);
            }
            iriAndChatItemDictionary.Clear();
        }

        /// <summary>
        /// Spawns one row through the view and binds it to the chat. It returns null when the view
        /// gives no GameObject or the GameObject has no row controller. Callers add the row to the
        /// dictionary only when it is non-null.
        /// </summary>
        private AddressBookChatItemController GenerateChatItem(IChat chat, Transform targetParent = null, ChatItemMode itemMode = ChatItemMode.General)
        {
            AddressBookChatItemController itemController = null;
            GameObject itemGo = addressBookChatListView.GenerateChatItem(targetParent);
            if (itemGo != null)
            {
                // Names the GameObject after the chat type, the item mode and the last five
                // characters of TargetIri. A 20-character iri contributes its characters 16 to 20,
                // and an iri of five characters or fewer is used whole.
                itemGo.name = "ChatItem_" + chat.Type + "_" + itemMode + "_" + 
                              (chat.TargetIri.Length > 5 ? chat.TargetIri.Substring(chat.TargetIri.Length - 5) : chat.TargetIri);
                itemController = itemGo.GetComponent<AddressBookChatItemController>();
                if (itemController != null)
                {
                    // Row taps come back to OnChatSelected, which looks the row up by its actor
                    // iri.
                    itemController.selectedCallback = OnChatSelected;
                    itemController.SetChat(chat, IsMutedChat(chat.TargetIri), itemMode);
                }
            }

            return itemController;
        }

        /// <summary>
        /// Starts a build of all rows. If a build handle exists, that build is stopped and every
        /// row is destroyed first. Because the handle keeps its value after a build ends, every
        /// call after the first starts from an empty dictionary.
        /// </summary>
        public void GenerateChatList(List<IChat> chats, Action completedCallback)
        {
            if (generateChatListCoroutine != null)
            {
                StopCoroutine(generateChatListCoroutine);
                ClearChatList();
            }

            generateChatListCoroutine = DoGenerateChatListCoroutine(chats, completedCallback);
            StartCoroutine(generateChatListCoroutine);
        }

        /// <summary>
        /// Adds or refreshes one row per chat, one chat per frame, then calls completedCallback and
        /// resizes the scroll bar collider. It stops at once if the chat list page is not active
        /// when it begins.
        /// </summary>
        private IEnumerator DoGenerateChatListCoroutine(List<IChat> chats, Action completedCallback)
        {
            Debug.Log("[AddressBookChatListController][DoGenerateChatListCoroutine]");
            // This page check runs only once, at the start. Leaving the page mid-build does not
            // stop the loop.
            if (!NORVATECPanelAddressBookController.isChatPage(NORVATECPanelAddressBookController.ActiveChatPage.ChatList))
            {
                yield break;
            }

            foreach (IChat chat in chats)
            {
                // Waits one frame before each chat, so 50 chats take at least 50 frames and no
                // single frame spawns them all.
                yield return null;
                //保存原机制 找不到自动加
                //update
                if (iriAndChatItemDictionary.ContainsKey(chat.TargetIri))
                {
                    Debug.Log($"[AddressBookChatListController][DoGenerateChatListCoroutine] item exist, update data.{chat.TargetIri}");
                    iriAndChatItemDictionary[chat.TargetIri].SetChat(chat, IsMutedChat(chat.TargetIri));
                }
                else
                {
                    AddressBookChatItemController newChatItem = GenerateChatItem(chat);
                    if (newChatItem != null)
                    {
                        // New rows are appended in the order of the given list and are not moved
                        // to the top, unlike rows added by events.
                        iriAndChatItemDictionary.Add(chat.TargetIri, newChatItem);
                        if (!iriAndChatGroupInvitedState.ContainsKey(chat.TargetIri))
                        {
                            iriAndChatGroupInvitedState.Add(chat.TargetIri, false);
                        }
                    }
                    else
                    {
                        Debug.LogError("[AddressBookChatListController][DoGenerateChatListCoroutine] Can't find item controller");
                    }
                }
            }

            // The callback runs before the collider resize, so the list UI is shown first and then
            // sized.
            completedCallback?.Invoke();
            if (chatListScrollBarBoxColliderSizeHelper != null)
            {
                chatListScrollBarBoxColliderSizeHelper.UpdateBoxColliderSize();
            }
        }

        /// <summary>
        /// Shows the tapped chat in the detail area. Rows not in the dictionary and a second tap on
        /// the chat already shown are ignored. For group chats the full member list is then
        /// requested, and the reply updates both the row and the detail view.
        /// </summary>
        private void OnChatSelected(AddressBookChatItemController chatItem)
        {
            if (!iriAndChatItemDictionary.ContainsKey(chatItem.ChatActorIri))
            {
                Debug.Log("[AddressBookChatListController][OnChatItemSelected] Unexpect case. This chat item doesn't in dict.");
                return;
            }
            
            if (currentSelectedChat != null && currentSelectedChat.TargetIri == chatItem.ChatActorIri)
            {
                Debug.Log("[AddressBookChatListController][OnChatItemSelected] Same chat selected.");
                return;
            }

            Debug.Log($"[AddressBookChatListController][OnChatItemSelected] Select chat item name: {SyncStringUtils.GetHideString(chatItem.ChatName)}");
            // Builds a fresh IChat from the row's current data instead of keeping the row itself.
            currentSelectedChat = chatItem.GenerateIChat();
            // Only rows built from a note search pass their note's Iri to the detail view. Every
            // other mode passes an empty string.
            string searchRelatedNoteIri = chatItem.ItemMode == ChatItemMode.SearchNote ? chatItem.ChatNote.Iri : "";
            addressBookDetailAreaRsrChatController.SetChat(NORVATECPanelAddressBookController.ActiveTab.Chat,currentSelectedChat, IsMutedChat(currentSelectedChat.TargetIri), searchRelatedNoteIri, true);
            addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
            // Restores all detail callbacks, because the profile flow may have cleared them and
            // left only the profile one.
            SetCallbacks();
            UpdateCreateGroupChatButtonInteractable(true);
            
            if (currentSelectedChat.Type == ChatType.Group_Chat)
            {
                // get data from net
                Debug.Log("[AddressBookChatListController][OnChatItemSelected] Start to get group chat total member data.");
                // The request is made only for group chats. Private chats use the member data the
                // row already has.
                VRMeetingAddressBookDataManager.instance.GetGroupChatAllMembers(currentSelectedChat, OnGetGroupChatAllMembersComplete);
            }
        }

        /// <summary>
        /// Receives a group's full member list. It stores the total count and users on the row,
        /// then pushes a rebuilt IChat to the detail view if that view still shows this group. If
        /// the user switched chats meanwhile, only the row is updated.
        /// </summary>
        private void OnGetGroupChatAllMembersComplete(IChat theChat, List<IUserRelationship> iUsers)
        {
            Debug.Log($"[AddressBookChatListController][OnGetGroupChatAllMembersComplete] chatIri:{theChat.TargetIri}");
            // The dictionary indexer is used here, so the row must still exist when the reply
            // arrives.
            AddressBookChatItemController itemController = iriAndChatItemDictionary[theChat.TargetIri];
            if (itemController != null)
            {
                itemController.UpdateChatMemberData(theChat.Member.Total, iUsers);
                if (addressBookDetailAreaRsrChatController.CurrentChat.TargetIri == itemController.ChatActorIri)
                {
                    addressBookDetailAreaRsrChatController.UpdateChatData(itemController.GenerateIChat());
                }
            }
            else
            {
                Debug.LogError("[AddressBookChatListController][OnGetGroupChatAllMembersComplete] Unexpect case.");
            }
        }

        /// <summary>
        /// Starts group creation in the member list controller. The current selection is dropped so
        /// the next row tap opens its chat again, and the create button is disabled until the flow
        /// is cancelled.
        /// </summary>
        public void OnCreateGroupPress()
        {
            currentSelectedChat = null;
            UpdateCreateGroupChatButtonInteractable(false);
            addressBookDetailAreaUsersListController.ResetData();
            addressBookDetailAreaUsersListController.SetEditChatUiMode(false);
            addressBookDetailAreaUsersListController.cancelButtonCallback = OnCreateTagCancelCallback;
            addressBookDetailAreaUsersListController.enterGroupNameButtonCallback = OnCreateTagNextCallback;
        }

        IEnumerator DoGenerateSearchListCoroutine()
        {
            Debug.Log("[AddressBookChatListController][DoGenerateSearchListCoroutine]");
            yield break;
        }

        /// <summary>
        /// Sends the keyword to chat search on the chat list page or to friend search on the friend
        /// picking page. On any other page the keyword is ignored.
        /// </summary>
        public void Search(string keyword)
        {
            if (NORVATECPanelAddressBookController.isChatPage(NORVATECPanelAddressBookController.ActiveChatPage.ChatList))
            {
                SearchChats(keyword);
            }
            else if(NORVATECPanelAddressBookController.isChatPage(NORVATECPanelAddressBookController.ActiveChatPage.CreateChatFriendList))
            {
                SearchFriends(keyword);
            }
        }

        public void SearchChats(string keyword)
        {
            Debug.LogError($"[AddressBookChatListController][SearchChats] {SyncStringUtils.GetHideString(keyword)}");
        }

        /// <summary>
        /// True on both pages used to start a new chat, the friend list and the friend search
        /// inside it.
        /// </summary>
        public bool isStartAChatMode()
        {
            return NORVATECPanelAddressBookController.isChatPage(NORVATECPanelAddressBookController.ActiveChatPage.CreateChatFriendList) || 
                NORVATECPanelAddressBookController.isChatPage(NORVATECPanelAddressBookController.ActiveChatPage.SearchFriendInCreateChat);
        }
        
        public void SearchFriends(string keyword)
        {

        }

        /// <summary>
        /// Draws the friend picker using the current search keyword for highlighting. The Next
        /// button is enabled when members are already selected, so a redraw does not lock a
        /// selection the user made before.
        /// </summary>
        void OnGeneratePurposeFriendListCompleted(List<IUserRelationship> friends)
        {
            ShowFriendList(friends, currentSearchFriendsKeyword);
            if (addressBookDetailAreaEditChatMemberListController.getSelectdChatMembers().Count > 0)
            {
                addressBookChatListView.SetCreateChatGroupNextButtonInteractable(true);
            }
        }

        public void FilterFriendsByKeyword(string keyword, List<IUserRelationship> friends, Action<List<IUserRelationship>> completedCallback)
        {
            Debug.Log($"[AddressBookChatListController][FilterFriendsByKeyword]: {keyword}");

        }

        IEnumerator DoGenerateFriendListFilterByKeywordCoroutine(string keyword, List<IUserRelationship> friends, Action<List<IUserRelationship>> completedCallback)
        {
            yield break;
        }

        private void SearchPrivateChatWithKeyWord(string keyword, Action<string> callback)
        {
            VRMeetingAddressBookDataManager.instance.SearchPrivateChatsName(currentSearchKeyword, 0, 9, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                onCompleted:(session, requestTime, response) =>
                {
                    Debug.Log($"[AddressBookChatListController][SearchPrivateChatWithKeyWord][OnSearchSuccess] Success.");
                    searchPrivateChatResult.AddRange(response.Data);
                    callback?.Invoke("Private");
                },
                onFailed:(session, requestTime, errorResponse) =>
                {
                    Debug.Log($"[AddressBookChatListController][SearchPrivateChatWithKeyWord][OnSearchFail] Fail.");
                    callback?.Invoke("Private");
                }
            );
        } 

        private void SearchGroupChatWithKeyWord(string keyword, Action<string> callback)
        {
            VRMeetingAddressBookDataManager.instance.SearchGroupChatsName(currentSearchKeyword, 0, 9, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                onCompleted:(session, requestTime, response) =>
                {
                    Debug.Log($"[AddressBookChatListController][SearchGroupChatWithKeyWord][OnSearchSuccess] Success.");
                    searchGroupChatResult.AddRange(response.Data);
                    callback?.Invoke("Group");
                },
                onFailed:(session, requestTime, errorResponse) =>
                {
                    Debug.Log($"[AddressBookChatListController][SearchGroupChatWithKeyWord][OnSearchFail] Fail.");
                    callback?.Invoke("Group");
                }
            );
        } 

        private void SearchChatNotesWithKeyWord(string keyword, Action<string> callback)
        {
            VRMeetingAddressBookDataManager.instance.SearchNotesContent(currentSearchKeyword, 0, 9, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                onCompleted:(session, requestTime, response) =>
                {
                    Debug.Log($"[AddressBookChatListController][SearchChatNotesWithKeyWord][OnSearchSuccess] Success.");
                    searchChatNotesResult.AddRange(response.Data);
                    callback?.Invoke("Notes");
                },
                onFailed:(session, requestTime, errorResponse) =>
                {
                    Debug.Log($"[AddressBookChatListController][SearchChatNotesWithKeyWord][OnSearchFail] Fail.");
                    callback?.Invoke("Notes");
                }
            );
        }

        /// <summary>
        /// Opens the other participant's profile from a private chat. The profile's back and chat
        /// buttons return to the chat view, and its view-more button opens that user's friends list
        /// with a back button leading to the profile. Other chat types are only logged.
        /// </summary>
        private void OnPressProfileCallback(IChat theChat)
        {
            Debug.Log(string.Format("[AddressBookChatListController][OnPressProfileCallback] Current chat members: {0}"
                , theChat.Member.Total));
            if (theChat.Type == ChatType.Private_Chat)
            {
                // Picks the first member whose Iri is not the current user's. In a two-person chat
                // that is the other participant. If no such member exists, the result is null.
                IUserRelationship targetUser = theChat.Member.Data.Find(x => x.Iri != VRMeetingAddressBookDataManager.instance.Me.Iri);
                addressBookDetailAreaProfileController.SetUser(NORVATECPanelAddressBookController.ActiveTab.Chat,targetUser);
                // Old callbacks are cleared before new ones are set, so handlers from an earlier
                // flow do not also fire.
                addressBookDetailAreaProfileController.ClearCallbacks();
                addressBookDetailAreaProfileController.EnableBackButton(true);
                // Going back restores the chat view and re-enables the create-group button that
                // was disabled when the profile opened.
                addressBookDetailAreaProfileController.backCallback = (theUser) =>
                {
                    Debug.Log("[AddressBookChatListController][OnPressProfileCallback][OnUserProfileBackCallback] User: " + SyncStringUtils.GetHideString(theUser.Name));
                    addressBookDetailAreaProfileController.EnableBackButton(false);
                    addressBookDetailAreaView.EnableChatViewUI(NORVATECPanelAddressBookController.ActiveTab.Chat);
                    addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
                    UpdateCreateGroupChatButtonInteractable(true);
                };
                // The profile's chat button returns to the same chat view but leaves the
                // create-group button as it was.
                addressBookDetailAreaProfileController.chatCallback = (theUser) =>
                {
                    Debug.Log("[AddressBookChatListController][OnPressProfileCallback][OnUserProfileChatCallback] User: " + SyncStringUtils.GetHideString(theUser.Name));
                    addressBookDetailAreaProfileController.EnableBackButton(false);
                    addressBookDetailAreaView.EnableChatViewUI(NORVATECPanelAddressBookController.ActiveTab.Chat);
                    addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
                };
                // Shows a loading screen, loads the friends of the viewed user, then shows their
                // list. Its own back button re-enables the profile's back button and returns to
                // the profile.
                addressBookDetailAreaProfileController.viewMoreCallback = (user) =>
                {
                    Debug.Log("[AddressBookChatListController][[OnUserProfileViewMoreCallback]");
                    addressBookDetailAreaView.EnableLoadingScreen(NORVATECPanelAddressBookController.ActiveTab.Chat);
                    addressBookDetailAreaFriendFriendsListController.SetTargetFriend(user);
                    addressBookDetailAreaFriendFriendsListController.ResetData();
                    addressBookDetailAreaFriendFriendsListController.backCallback = (theUser) =>
                    {
                        addressBookDetailAreaProfileController.EnableBackButton(true);
                        addressBookDetailAreaView.EnableUserProfileUI(NORVATECPanelAddressBookController.ActiveTab.Chat);
                    };
                    addressBookDetailAreaView.EnableFriendFriendsListViewUI(NORVATECPanelAddressBookController.ActiveTab.Chat);
                };
                
                // Disabled while the profile is open. The back callback turns it on again.
                UpdateCreateGroupChatButtonInteractable(false);
            }
            else
            {
                Debug.LogError("[AddressBookChatListController][OnPressProfileCallback] Unexpect case.");
            }
        }

        /// <summary>
        /// Mutes a chat on the server. On success it refetches the muted list, marks the detail
        /// view muted, raises a chat update event that this class also handles to redraw the row,
        /// and raises a mute event with the localized notice. Failures at either step are only
        /// logged, so the icons keep their old state.
        /// </summary>
        private void MuteChat(IChat theChat)
        {
            VRMeetingAddressBookDataManager.instance.MuteChat(theChat.TargetIri, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                onCompleted: (session, requestTime) =>
                {
                    Debug.Log(string.Format("[AddressBookChatListController][onChatMuteCompleted] {0}", requestTime));

                    // The refetch must finish before the events fire, because the row redraw reads
                    // IsMutedChat from localMutedChatList.
                    VRMeetingAddressBookDataManager.instance.RetrieveMutedChats(0, 10, true, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                    onCompleted:(mutedChatList) =>
                    {
                        Debug.Log(string.Format("[AddressBookChatListController][SyncLocalMutedChatList][onCompleted] mutedChatList.Count={0}", mutedChatList.Count));
                        localMutedChatList.Clear();
                        localMutedChatList = mutedChatList;
                        
                        addressBookDetailAreaRsrChatController.ChatMute = true;
                        // The update event carries the server's requestTime, not a fresh
                        // timestamp.
                        EventBus.TriggerEvent(new FriendGraphChatUpdateEvent(theChat, requestTime));
                    
                        EventBus.TriggerEvent<FriendGraphChatMuteCallbackEvent>(new FriendGraphChatMuteCallbackEvent(theChat, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Mute_Notification")));
                    },
                    
                    onFailed:(response) => 
                    {
                        Debug.LogError("[AddressBookChatListController][SyncLocalMutedChatList][onFailed]  Msg=" + response.Msg);
                    }
                    );
                },
                onFailed: onChatMuteFailed);

            // Local failure handler for the mute request. It only logs the request time.
            void onChatMuteFailed(FriendGraphSession session,  long requestTime, ErrorResponse errorResponse)
            {
                Debug.Log(string.Format("[AddressBookChatListController][onChatMuteFailed] {0}", requestTime));
            }
        }

        /// <summary>
        /// Same flow as MuteChat, with the unmute request, ChatMute set to false and the unmute
        /// notice event.
        /// </summary>
        private void UnMuteChat(IChat theChat)
        {
            VRMeetingAddressBookDataManager.instance.UnmuteChat(theChat.TargetIri, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                onCompleted: (session, requestTime) =>
                {
                    Debug.Log(string.Format("[AddressBookChatListController][onChatUnmuteCompleted] {0}", requestTime));
                    
                    VRMeetingAddressBookDataManager.instance.RetrieveMutedChats(0, 10, true, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                    onCompleted:(mutedChatList) =>
                    {
                        Debug.Log(string.Format("[AddressBookChatListController][SyncLocalMutedChatList][onCompleted] mutedChatList.Count={0}", mutedChatList.Count));
                        localMutedChatList.Clear();
                        localMutedChatList = mutedChatList;
                        
                        addressBookDetailAreaRsrChatController.ChatMute = false;
                        EventBus.TriggerEvent<FriendGraphChatUpdateEvent>(new FriendGraphChatUpdateEvent(theChat, requestTime));
                        
                        EventBus.TriggerEvent<FriendGraphChatUnmuteCallbackEvent>(new FriendGraphChatUnmuteCallbackEvent(theChat, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Unmute_Notification")));
                    },
                    
                    onFailed:(response) => 
                    {
                        Debug.LogError("[AddressBookChatListController][SyncLocalMutedChatList][onFailed]  Msg=" + response.Msg);
                    }
                    );

                },
                onFailed: onChatUnmuteFailed);

                void onChatUnmuteFailed(FriendGraphSession session,  long requestTime, ErrorResponse errorResponse)
                {
                    Debug.Log(string.Format("[AddressBookChatListController][onChatUnmuteFailed] {0}", requestTime));
                }
        }

        /// <summary>
        /// Shared by the private and group mute buttons. The mute state comes from the local list
        /// and not from the event's arguments.
        /// </summary>
        private void OnPressMuteOrUnmuteCallback(IChat theChat)
        {
            Debug.Log(string.Format("[AddressBookChatListController][OnPressMuteOrUnmuteCallback] Current chat members: {0}   type: {1}"
                , theChat.Member.Total, theChat.Type));
            
            ToggleMuteChat(theChat);
        }
        
        /// <summary>
        /// Linear scan of the local muted list by TargetIri. Muted entries with a null or empty iri
        /// are skipped, so an empty iri never counts as muted. An empty list returns false.
        /// </summary>
        private bool IsMutedChat(string theChatIri)
        {
            if (localMutedChatList.Count > 0)
            {
                foreach(FriendGraph.Model.Chat mutedChat in localMutedChatList)
                {
                    if (!string.IsNullOrEmpty(mutedChat.TargetIri) && theChatIri == mutedChat.TargetIri)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Chooses the request from local state. A chat in the muted list is unmuted, and any other
        /// chat is muted.
        /// </summary>
        private void ToggleMuteChat(IChat theChat)
        {
            if (IsMutedChat(theChat.TargetIri))
            {
                UnMuteChat(theChat);
            }
            else
            {
                MuteChat(theChat);
            }
        }

        /// <summary>
        /// Asks to confirm, then hides the chat on the server. On success the row is destroyed and
        /// forgotten, the detail area shows the empty state and the empty-history state is
        /// recomputed. On failure it only logs, and the loading screen shown on confirm stays up.
        /// </summary>
        private void OnPressDeleteChatCallback(IChat theChat)
        {
            Debug.Log("[AddressBookChatListController][OnPressDeleteChatCallback] ChatName:" + SyncStringUtils.GetHideString(theChat.Name));
           
            string title = "";
            string titlePara = "";
            string msg = "";
            // Group chats use fixed title and message keys. Other chats get an already formatted
            // title that contains the chat name, with the title key left empty.
            if (theChat.Type == ChatType.Group_Chat)
            {
                title = "STRING_AddressBook2_Chat_Delete_Group_Chat_History_Dialog_Title";
                msg = "STRING_AddressBook2_Chat_Delete_Group_Chat_History_Dialog_Message";
            }
            else
            {
                titlePara = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Delete_Chat_With_Username_Title"), theChat.Name);
                msg = "STRING_AddressBook2_Chat_Delete_Chat_With_Username_Content";
            }
            // The dialog takes either a title key or ready text. An empty key sends the formatted
            // text in the second slot, and a set key sends an empty second slot. Only one of the
            // two is filled.
            addressBookDialogManager.OpenCommonConfirmOrcancelDialog(
                    string.IsNullOrEmpty(title) ? ""  :  title, 
                    string.IsNullOrEmpty(title) ? titlePara : "",
                    msg, 
                    "", 
                    "STRING_AddressBook2_Chat_Delete_Group_Chat_History_Dialog_Delete_Btn",
                    "", 
                    "STRING_AddressBook2_Chat_Delete_Group_Chat_History_Dialog_Cancel_Btn",
                    "",       
                        () => {
                            addressBookDetailAreaView.EnableLoadingScreen(NORVATECPanelAddressBookController.ActiveTab.Chat);
                            VRMeetingAddressBookDataManager.instance.HideChat(theChat.TargetIri, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                            onCompleted: (session, requestTime) =>
                            {
                                Debug.Log(string.Format("[AddressBookChatListController][HideChat][onCompleted] {0}", requestTime));
                                addressBookDialogManager.CloseDialog();
                                addressBookDetailAreaView.EnableEmptyChatUI("STRING_AddressBook_Chat_DetailEmpty_Title");
                                // Destroys the row only if it exists. The following Remove is
                                // harmless when the key is missing.
                                if (iriAndChatItemDictionary.ContainsKey(theChat.TargetIri))
                                {
                                    Destroy(iriAndChatItemDictionary[theChat.TargetIri].gameObject);
                                }
                                iriAndChatItemDictionary.Remove(theChat.TargetIri);
                                addressBookChatListView.SetEmptyChatHistoryUI(iriAndChatItemDictionary.Count == 0);
                            },
                            onFailed: (session, requestTime, errorResponse) =>
                            {
                                Debug.Log(string.Format("[AddressBookChatListController][HideChat][onFailed] {0}", requestTime));
                            });
                        }, 
                        () => {
                            addressBookDialogManager.CloseDialog();
                        });


        
        }

        /// <summary>
        /// Opens the group member screen for a chat. Old callbacks and data are cleared first, and
        /// then each button is routed to a handler in this class. The create-group button stays
        /// disabled until that screen's back or message button is used.
        /// </summary>
        private void OnPressGroupProfileCallback(IChat theChat)
        {
            Debug.Log("[AddressBookChatListController][OnPressGroupProfileCallback] GroupName:" + SyncStringUtils.GetHideString(theChat.Name));
            addressBookDetailAreaUsersListController.ClearCallbacks();
            addressBookDetailAreaUsersListController.ResetData();
            addressBookDetailAreaUsersListController.SetChat(theChat);
            addressBookDetailAreaUsersListController.backButtonCallback = OnUserListBackCallback;
            addressBookDetailAreaUsersListController.selectUserProfileCallback = OnUserListSelectUserCallback;
            addressBookDetailAreaUsersListController.addUserItemCallback = OnUserListAddUserCallback;
            addressBookDetailAreaUsersListController.enterGroupNameButtonCallback = OnEditTagSaveCallback;
            addressBookDetailAreaUsersListController.messageBtnPressCallback = OnMessageBtnPress;
            addressBookDetailAreaUsersListController.optionsMenuBtnPressCallback = OnOptionsMenuBtnPress;
            addressBookDetailAreaUsersListController.optionsMenuEditCallback = OnChatRoomDetailOptionsMenuEditPress;
            addressBookDetailAreaUsersListController.chatRoomDetailOptionsMenuLeaveCallback = OnChatRoomDetailOptionsMenuLeavePress;
            addressBookDetailAreaUsersListController.editGroupChatNameBtnPressCallback = this.onEditChatNameBtnPress;
            UpdateCreateGroupChatButtonInteractable(false);
        }

        private void OnPressGroupMuteCallback(IChat theChat)
        {
            Debug.Log(string.Format("[AddressBookChatListController][OnPressGroupMuteCallback] Current chat members: {0}   type{1}"
                            , theChat.Member.Total, theChat.Type));
            ToggleMuteChat(theChat);
        }

        private void OnPressGroupInviteCallback(IChat theChat)
        {
            Debug.Log("[AddressBookChatListController][OnPressGroupInviteCallback]");
            UpdateCreateGroupChatButtonInteractable(false);
            addressBookDetailAreaView.EnableSelectUserViewUI();
            addressBookDetailAreaEditUserListController.ResetData();
            addressBookDetailAreaEditUserListController.cancelButtonCallback = OnInviteUserToGroupCancelCallback;
            addressBookDetailAreaEditUserListController.confirmButtonCallback = OnInviteUserToGroupConfirmCallback;
            addressBookDetailAreaEditUserListController.SetChat(currentSelectedChat);
            addressBookDetailAreaEditUserListController.SpawnFriendUserItems();
            addressBookDetailAreaEditUserListController.SetTargetUsersGrayedOut(theChat.Member.Data);
        }

        /// <summary>
        /// Opens the rename dialog with the current name and the 30-character limit. Save goes
        /// through OnEditTagSaveCallback, which renames the chat shown in the detail chat view, not
        /// necessarily the chat passed here. Cancel only logs.
        /// </summary>
        private void OnPressEditGroupNameCallback(IChat theChat)
        {
            Debug.Log("[AddressBookChatListController][OnPressEditGroupNameCallback] GroupName:" + SyncStringUtils.GetHideString(theChat.Name));
            string oldName = theChat.Name;
            addressBookDialogManager.OpenEditChatNameDialogDialog("STRING_AddressBook2_Chat_Dialog_Group_Edit_Name_Title", "", 
            "STRING_AddressBook2_Chat_Dialog_Group_Edit_Name_Save_Btn", "STRING_AddressBook2_Chat_Dialog_Group_Edit_Name_Cancel_Btn", "STRING_AddressBook2_Chat_Dialog_Group_Edit_Name_Exceed_Limit", "STRING_AddressBook2_Chat_Dialog_Group_Edit_Name_Warning",
            oldName ,MAX_TAG_NAME_LENGTH,
            (name) => {
                    Debug.Log("[AddressBookChatListController][OnChatNamingSaveButtonPress] " + name + ".");
                    OnEditTagSaveCallback(name);
                }, 
            OnChatNamingCancelButtonPress);
            void OnChatNamingCancelButtonPress()
            {
                Debug.Log("[AddressBookChatListController][OnChatNamingCancelButtonPress] cancel pressed.");
            }
        }

        /// <summary>
        /// Copies the group's members into a new list, so the editor cannot change the chat's own
        /// member data, and opens the member editor. Non-group chats are only logged.
        /// </summary>
        private void OnPressEditGroupMembersCallback(IChat theChat)
        {
            Debug.Log("[AddressBookChatListController][OnPressEditGroupMembersCallback]");
            if(theChat.Type == ChatType.Group_Chat)
            {
                List<IUserRelationship> groupUserList = new List<IUserRelationship>();
                groupUserList.AddRange(theChat.Member.Data);
                EnableEditGroupChatMembersUI(theChat, groupUserList);
            }
            else
            {
                Debug.LogError("[AddressBookChatListController][OnPressEditGroupMembersCallback] Unexpect case.");
            }
        }

        /// <summary>
        /// Confirm leaves currentSelectedChat, not the chat passed in, so the leave acts on
        /// whatever chat was last selected from the list.
        /// </summary>
        private void OnPressLeaveGroupCallback(IChat theChat)
        {
            Debug.Log("[AddressBookChatListController][OnPressLeaveGroupCallback] GroupName:" + SyncStringUtils.GetHideString(theChat.Name));
            addressBookDialogManager.OpenCommonConfirmOrcancelDialog(
                "STRING_AddressBook2_Chat_Leave_Group_Chat_Dialog_Title", 
                "", 
                "STRING_AddressBook2_Chat_Leave_Group_Chat_Dialog_Message", 
                "", 
                "STRING_AddressBook2_Chat_Leave_Group_Chat_Dialog_Confirm_Btn", 
                "", 
                "STRING_AddressBook2_Chat_Leave_Group_Chat_Dialog_Cancel_Btn",
                "", 
                OnLeaveGroupConfirmPress, 
                OnLeaveGroupCancelPress
                );
        }

        private void OnLeaveGroupConfirmPress()
        {
            LeaveGroup(currentSelectedChat);
        }

        /// <summary>
        /// Shows a loading screen and asks the server to leave the group. Both success and failure
        /// end on the empty detail view. No row is removed here; that is left to later chat events.
        /// </summary>
        private void LeaveGroup(IChat theGroup)
        {
            addressBookDetailAreaView.EnableLoadingScreen(NORVATECPanelAddressBookController.ActiveTab.Chat);
            VRMeetingAddressBookDataManager.instance.LeaveGroupChat(theGroup, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
            onCompleted: (session, requestTime) =>
            {
                Debug.Log(string.Format("[AddressBookChatListController][OnLeaveGroupCompleted] {0}", requestTime));
                addressBookDetailAreaView.EnableEmptyChatUI("STRING_AddressBook_Chat_DetailEmpty_Title");
            },
            onFailed: (session, requestTime, errorResponse) => 
            {
                Debug.Log(string.Format("[AddressBookChatListController][OnLeaveGroupFailed] {0}", requestTime));
                addressBookDetailAreaView.EnableEmptyChatUI("STRING_AddressBook_Chat_DetailEmpty_Title");
            });
        }

        private void OnLeaveGroupCancelPress()
        {
        }

        private void OnProfileBackCallback(IUserRelationship theUser)
        {
            Debug.Log("[AddressBookChatListController][OnProfileBackCallback] Current chat members: " + SyncStringUtils.GetHideString(theUser.Name));
        }

        /// <summary>
        /// Ends group creation without creating anything and returns the detail area to its empty
        /// state.
        /// </summary>
        private void OnCreateTagCancelCallback()
        {
            Debug.Log("[AddressBookChatListController][OnCreateTagCancelCallback]");
            UpdateCreateGroupChatButtonInteractable(true);
            addressBookDetailAreaView.EnableEmptyChatUI("STRING_AddressBook_Chat_DetailEmpty_Title");
        }

        /// <summary>
        /// Moves group creation to choosing users. The given name is only logged; the name used
        /// later is read from the member list controller's TargetTagName.
        /// </summary>
        private void OnCreateTagNextCallback(string tagName)
        {
            Debug.Log("[AddressBookChatListController][OnCreateTagNextCallback] name:" + SyncStringUtils.GetHideString(tagName));
            UpdateCreateGroupChatButtonInteractable(false);
            addressBookDetailAreaView.EnableSelectUserViewUI();
            addressBookDetailAreaEditUserListController.ResetData();
            addressBookDetailAreaEditUserListController.cancelButtonCallback = OnEditUserListCancelCallback;
            addressBookDetailAreaEditUserListController.confirmButtonCallback = OnEditUserListCreateButtonCallback;
            addressBookDetailAreaEditUserListController.SpawnFriendUserItems();
        }

        private void OnEditUserListCancelCallback()
        {
            Debug.Log("[AddressBookChatListController][OnEditUserListCancelCallback]");
        }

        /// <summary>
        /// Creates a group from the chosen users, named with the member list controller's
        /// TargetTagName. An empty selection is logged and nothing is sent. On failure the detail
        /// area returns to the empty state.
        /// </summary>
        private void OnEditUserListCreateButtonCallback(IChat theChat, List<IUserRelationship> theUsers)
        {
            if (theUsers.Count <= 0)
            {
                Debug.LogError("[AddressBookChatListController][OnEditUserListCreateButtonCallback] User count unexpected.");
                return;
            }

            string tagName = addressBookDetailAreaUsersListController.TargetTagName;
            // Copies the users into an array, because the create request takes an array.
            IUserRelationship[] theUsersList = new IUserRelationship[theUsers.Count];
            for (int i = 0; i < theUsers.Count; i++)
            {
                theUsersList[i] = theUsers[i];
            }

            addressBookDetailAreaView.EnableLoadingScreen(NORVATECPanelAddressBookController.ActiveTab.Chat);
            Debug.Log($"[AddressBookChatListController][OnEditUserListCreateButtonCallback] GroupName:{SyncStringUtils.GetHideString(tagName)}, user counts:{theUsers.Count}");
            // The same name is sent twice, in the positions used elsewhere for name and summary.
            VRMeetingAddressBookDataManager.instance.CreateGroupChat(tagName, tagName, theUsersList, DateTimeOffset.Now.ToUnixTimeMilliseconds(),

            onCompleted: (session, requestTime, response) =>
            {
                Debug.Log("[AddressBookChatListController][OnEditUserListCreateButtonCallback] Success. GroupName:" + SyncStringUtils.GetHideString(tagName));
                addressBookDetailAreaView.EnableCreateGroupChatRequestResultUI(delegate
                {});
            },

            onFailed: (session,  requestTime, errorResponse) =>
            {
                Debug.Log("[AddressBookChatListController][OnEditUserListCreateButtonCallback] Fail. GroupName: " + SyncStringUtils.GetHideString(tagName));
                addressBookDetailAreaView.EnableEmptyChatUI("STRING_AddressBook_Chat_DetailEmpty_Title");

            });
        }

        /// <summary>
        /// Leaves tag editing and restores both the chat view and the create-group button.
        /// </summary>
        private void OnEditTagCancelCallback()
        {
            Debug.Log("[AddressBookChatListController][OnEditTagCancelCallback]");
            UpdateCreateGroupChatButtonInteractable(true);
            addressBookDetailAreaView.EnableChatViewUI(NORVATECPanelAddressBookController.ActiveTab.Chat);
        }

        /// <summary>
        /// Renames the chat shown in the detail chat view, sending its current summary unchanged so
        /// only the name changes. The button is re-enabled before the request. Success and failure
        /// are only logged, and the rename reaches the list through later chat events.
        /// </summary>
        private void OnEditTagSaveCallback(string newTagName)
        {
            Debug.Log("[AddressBookChatListController][OnEditTagSaveCallback] name:" + SyncStringUtils.GetHideString(newTagName));
            UpdateCreateGroupChatButtonInteractable(true);
            string oldName = addressBookDetailAreaRsrChatController.CurrentChat.Name;
            string summary = addressBookDetailAreaRsrChatController.CurrentChat.Summary;
            VRMeetingAddressBookDataManager.instance.EditGroupChatProfile(newTagName, summary, addressBookDetailAreaRsrChatController.CurrentChat, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                onCompleted: (session, requestTime, response) =>
                {
                    Debug.Log("[AddressBookChatListController][OnEditGroupNameSuccess] Success. GroupName:" + SyncStringUtils.GetHideString(oldName) + " to " + SyncStringUtils.GetHideString(newTagName));
                },
                
                onFailed: (session, requestTime, errorResponse) =>
                {
                    Debug.Log("[AddressBookChatListController][OnEditGroupNameFail] Fail. GroupName: " + SyncStringUtils.GetHideString(newTagName));

                });
        }

        /// <summary>
        /// Leaves the member screen for the chat view and restores the layout width and the
        /// create-group button.
        /// </summary>
        private void OnUserListBackCallback()
        {
            Debug.Log("[AddressBookChatListController][OnUserListBackCallback]");
            UpdateCreateGroupChatButtonInteractable(true);
            addressBookDetailAreaView.EnableChatViewUI(NORVATECPanelAddressBookController.ActiveTab.Chat);
            addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
        }

        /// <summary>
        /// The message button has the same effect as going back to the chat.
        /// </summary>
        private void OnMessageBtnPress()
        {
            Debug.Log("[AddressBookChatListController][OnMessageBtnPress]");
            OnUserListBackCallback();
        }

        private void OnOptionsMenuBtnPress()
        {
            addressBookDetailAreaUsersListController.OnChatRoomDetailOptionsButtonPress();
        }

        /// <summary>
        /// Opens the friend picker for editing the group shown on the member screen, with its
        /// members preselected. The members are copied, so the picker cannot change the chat's own
        /// list.
        /// </summary>
        private void OnChatRoomDetailOptionsMenuEditPress()
        {
            Debug.Log("[AddressBookChatListController][OnChatRoomDetailOptionsMenuEditPress]");
            IChat theChat = addressBookDetailAreaUsersListController.CurrentChat;
            if(theChat.Type == ChatType.Group_Chat)
            {
                List<IUserRelationship> groupUserList = new List<IUserRelationship>();
                groupUserList.AddRange(theChat.Member.Data);
                ShowEditGroupChatMemberUI(theChat, groupUserList);
            }
            else
            {
                Debug.LogError("[AddressBookChatListController][OnChatRoomDetailOptionsMenuEditPress] Unexpect case.");
            }
        }

        /// <summary>
        /// Confirm runs the same leave handler as the chat view's leave button, so it acts on
        /// currentSelectedChat and not on the chat passed here.
        /// </summary>
        private void OnChatRoomDetailOptionsMenuLeavePress(IChat theChat)
        {
            Debug.Log("[AddressBookChatListController][OnChatRoomDetailOptionsMenuLeavePress]");
            Debug.Log("[AddressBookChatListController][OnPressLeaveGroupCallback] GroupName:" + SyncStringUtils.GetHideString(theChat.Name));
            addressBookDialogManager.OpenCommonConfirmOrcancelDialog(
                    "STRING_AddressBook_Chat_Leave_Chat", 
                    "", 
                    "STRING_AddressBook_Dialog_LeaveGroup_Message", 
                    "", 
                    "STRING_BtnHint_SyncMenu_Leave",
                    "", 
                    "STRING_BtnHint_Cancel",
                    "",  
                    OnLeaveGroupConfirmPress, 
                    OnLeaveGroupCancelPress);
        }

        /// <summary>
        /// Rename dialog opened from the member screen, prefilled with currentSelectedChat's name.
        /// Save goes through OnEditTagSaveCallback, which renames the chat in the detail chat view.
        /// </summary>
        private void onEditChatNameBtnPress()
        {
            addressBookDialogManager.OpenEditChatNameDialogDialog("STRING_AddressBook_Chat_Dialog_Group_Edit_Name_Title", "", 
            "STRING_AddressBook_Chat_Dialog_Group_Edit_Name_Save_Btn", "STRING_AddressBook_Chat_Dialog_Group_Create_Back_Btn", "STRING_AddressBook_Chat_Edit_Group_Name_Exceed_Limit", "STRING_AddressBook_Chat_Edit_Group_Name_Warning",
            currentSelectedChat.Name,MAX_TAG_NAME_LENGTH,
            (name) => {
                Debug.Log("[AddressBookDetailAreaUsersListController][OnChatNamingSaveButtonPress] " + name + ".");
                OnEditTagSaveCallback(name);
            }, 
            OnChatNamingCancelButtonPress);
            void OnChatNamingCancelButtonPress()
            {
                Debug.Log("[AddressBookDetailAreaUsersListController][OnChatNamingCancelButtonPress] cancel pressed.");
            }
        }
        /// <summary>
        /// Opens the user picker to invite to currentSelectedChat. The chat's present members are
        /// greyed out so they cannot be picked again.
        /// </summary>
        private void OnUserListAddUserCallback(IChat theChat)
        {
            Debug.Log("[AddressBookChatListController][OnUserListAddUserCallback]");
            UpdateCreateGroupChatButtonInteractable(false);
            addressBookDetailAreaView.EnableSelectUserViewUI();
            addressBookDetailAreaEditUserListController.ResetData();
            addressBookDetailAreaEditUserListController.cancelButtonCallback = OnInviteUserToGroupCancelCallback;
            addressBookDetailAreaEditUserListController.confirmButtonCallback = OnInviteUserToGroupConfirmCallback;
            addressBookDetailAreaEditUserListController.SetChat(currentSelectedChat);
            addressBookDetailAreaEditUserListController.SpawnFriendUserItems();
            addressBookDetailAreaEditUserListController.SetTargetUsersGrayedOut(theChat.Member.Data);
        }

        /// <summary>
        /// Opens the profile of a user picked from a member list. Its chat button opens the
        /// one-to-one chat with that user, either the existing row or a temporary chat object that
        /// is not added to the list.
        /// </summary>
        private void OnUserListSelectUserCallback(IUserRelationship theUser)
        {
            addressBookDetailAreaProfileController.SetUser(NORVATECPanelAddressBookController.ActiveTab.Chat,theUser);
            
            addressBookDetailAreaProfileController.ClearCallbacks();
            addressBookDetailAreaProfileController.EnableBackButton(true);
            addressBookDetailAreaProfileController.backCallback = (user) =>
            {
                addressBookDetailAreaProfileController.EnableBackButton(false);
            };
            addressBookDetailAreaProfileController.chatCallback = (user) =>
            {
                addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
                addressBookDetailAreaProfileController.EnableBackButton(false);
                addressBookDetailAreaView.EnableChatViewUI(NORVATECPanelAddressBookController.ActiveTab.Chat);

                // Private chat rows are keyed by the other user's Iri, so a missing key means
                // there is no listed chat with that user yet.
                if (!iriAndChatItemDictionary.ContainsKey(user.Iri))
                {
                    Debug.Log("[AddressBookChatListController][OnUserListSelectUserCallback][OnUserProfileChatCallback] Can't find the private chat in chat list.");
                    List<FriendGraph.Model.UserRelationship> member = new List<FriendGraph.Model.UserRelationship>();
                    member.Add((FriendGraph.Model.UserRelationship)user);
                    ChatMembers members = new ChatMembers(member, member.Count);
                    ReadStatus status = new ReadStatus(0, "");
                    FriendGraph.Model.Chat tempChat = new FriendGraph.Model.Chat(
                        members, user.Name, null, "", ChatType.Private_Chat, user.Iri, status
                    );
                    // The temporary chat has one member, zero unread and an empty read marker.
                    // Only the profile callback is restored on it, because the clear removes all
                    // others.
                    addressBookDetailAreaRsrChatController.SetChat(NORVATECPanelAddressBookController.ActiveTab.Chat, tempChat, IsMutedChat(tempChat.TargetIri), "", false);
                    addressBookDetailAreaRsrChatController.ClearCallback();
                    addressBookDetailAreaRsrChatController.pressProfileCallback = OnPressProfileCallback;
                }
                else
                {
                    // OnChatSelected ignores this row if it already matches currentSelectedChat.
                    iriAndChatItemDictionary[user.Iri].GenerateIChat();
                    OnChatSelected(iriAndChatItemDictionary[user.Iri]);
                }

            };
        }

        /// <summary>
        /// Leaves inviting without changes and restores the chat view and the create-group button.
        /// </summary>
        private void OnInviteUserToGroupCancelCallback()
        {
            Debug.Log("[AddressBookChatListController][OnInviteUserToGroupCancelCallback]");
            UpdateCreateGroupChatButtonInteractable(true);
            addressBookDetailAreaView.EnableChatViewUI(NORVATECPanelAddressBookController.ActiveTab.Chat);
        }

        /// <summary>
        /// Sends every chosen user in one add-members request. An empty choice is logged and
        /// nothing is sent. On success a result screen shows, and closing it returns to the chat
        /// with the create button enabled. On failure it returns to the chat view at once.
        /// </summary>
        private void OnInviteUserToGroupConfirmCallback(IChat theChat, List<IUserRelationship> theUsers)
        {
            if (theUsers.Count <= 0)
            {
                Debug.LogError("[AddressBookChatListController][OnInviteUserToGroupConfirmCallback] User count unexpected.");
                return;
            }

            addressBookDetailAreaView.EnableLoadingScreen(NORVATECPanelAddressBookController.ActiveTab.Chat);
            Debug.Log($"[AddressBookChatListController][OnInviteUserToGroupConfirmCallback] user counts:{theUsers.Count}");
            VRMeetingAddressBookDataManager.instance.CreateGroupChatMember(theChat, theUsers.ToArray(), DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                onCompleted: (session, requestTime, response) =>
                {
                    Debug.Log("[AddressBookChatListController][OnInvteUserToGroupSuccess] Success. GroupName:" + SyncStringUtils.GetHideString(theChat.Name));
                    addressBookDetailAreaView.EnableIviteGroupChatMemberRequestResultUI(()=>{
                        addressBookDetailAreaView.EnableChatViewUI(NORVATECPanelAddressBookController.ActiveTab.Chat);
                        UpdateCreateGroupChatButtonInteractable(true);
                    });
                },

            onFailed: (session, requestTime, errorResponse) =>
            {
                Debug.Log("[AddressBookChatListController][OnInvteUserToGroupFail] Fail. GroupName: " + SyncStringUtils.GetHideString(theChat.Name));
                addressBookDetailAreaView.EnableChatViewUI(NORVATECPanelAddressBookController.ActiveTab.Chat);

            });
        }

        /// <summary>
        /// A note is a system message when both its sender and its receiver are the chat itself.
        /// Any note with a person on either side counts toward unread.
        /// </summary>
        private bool IsSystemMessage(string chatIri, INote note)
        {
            return note.Sender.Iri == chatIri && note.Receiver.Iri == chatIri;
        }

        /// <summary>
        /// Fetches one chat by iri and adds its row at the top, with a false invited flag if none
        /// exists. If a row appeared while the request was pending, nothing is added and an error
        /// is logged. Failures are only logged.
        /// </summary>
        private void GetTargetChat(string targetChatIri)
        {
            VRMeetingAddressBookDataManager.instance.GetChat(targetChatIri, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                onCompleted:(session, requestTime, response) =>
                {
                    Debug.Log("[AddressBookChatListController][GetTargetChat][onGetChatCompleted] targetIri: " + targetChatIri);
                    IChat theChat = response;
                    if (!iriAndChatItemDictionary.ContainsKey(theChat.TargetIri))
                    {
                        AddressBookChatItemController newChatItem = GenerateChatItem(theChat);
                        if (newChatItem != null)
                        {
                            iriAndChatItemDictionary.Add(theChat.TargetIri, newChatItem);
                            newChatItem.transform.SetAsFirstSibling();
                            isNeedUpdateItemsCollider = true;

                            if (!iriAndChatGroupInvitedState.ContainsKey(theChat.TargetIri))
                            {
                                iriAndChatGroupInvitedState.Add(theChat.TargetIri, false);
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("[AddressBookChatListController][GetTargetChat][onGetChatCompleted] Unexpect case.");
                    }
                },
                onFailed:(session, requestTime, errorResponse)=>
                {
                    Debug.LogError("[AddressBookChatListController][GetTargetChat][onGetChatFailed] targetIri:" + targetChatIri);
                });
        }

        /// <summary>
        /// Without any friends the create-group button is always disabled, whatever the caller
        /// asks. Otherwise the requested value is applied.
        /// </summary>
        void UpdateCreateGroupChatButtonInteractable(bool value)
        {
            if (VRMeetingAddressBookDataManager.instance.FriendList.Count == 0)
            {
                addressBookChatListView.SetCreateGroupButtonInteractable(false);
            }
            else
            {
                addressBookChatListView.SetCreateGroupButtonInteractable(value);
            }
        }
        #region UI

        /// <summary>
        /// Scrolling marks the row colliders for an update and records when the scroll happened.
        /// </summary>
        public void OnChatListScrollValueChange()
        {
            isNeedUpdateItemsCollider = true;
            lastUpdateItemColliderTime = Time.time;
        }

        public void OnSearchChatScrollValueChange()
        {
            isNeedUpdateItemsCollider = true;
            lastUpdateItemColliderTime = Time.time;
        }

        void SetGameObjectActive(Transform targetTrans, bool value)
        {
            if (targetTrans != null)
            {
                if (targetTrans.gameObject.activeSelf != value)
                {
                    targetTrans.gameObject.SetActive(value);
                }
            }
        }

        #endregion

        #region EventHandler

        /// <summary>
        /// Refresh requests are handled only on the chat list page. UpdateChatList then decides
        /// whether to rebuild or redraw.
        /// </summary>
        public void OnFriendGraphChatListRefresh(FriendGraphChatListRefresh theEvent)
        {
            if (NORVATECPanelAddressBookController.isChatPage(NORVATECPanelAddressBookController.ActiveChatPage.ChatList))
            {
                UpdateChatList();
            }
        }

        /// <summary>
        /// Same rule as the manual refresh: ignored unless the chat list page is active.
        /// </summary>
        public void OnFriendGraphAutoRefresh(FriendGraphAutoRefresh theEvent)
        {
            if (NORVATECPanelAddressBookController.isChatPage(NORVATECPanelAddressBookController.ActiveChatPage.ChatList))
            {
                UpdateChatList();
            }
        }
        #endregion

        #region EventHandler(SearchBar)

        public void OnSearchBarCloseButtonPress()
        {
        }

        #endregion

        /// <summary>
        /// Opens the start-a-chat flow and fills the picker with the whole friend list. The
        /// picker's Next goes to OnStartAChatNextButtonPress. Its back button only sets the page
        /// back to ChatList and restores the chat view; it does not close the picker's own UI.
        /// </summary>
        public void OnStartAChatButtonPress()
        {
            Debug.Log("[AddressBookChatListController][OnStartAChatButtonPress]");
            addressBookNewChatController.backButtonCallback = () => {
                Debug.Log("[AddressBookChatListController][OnNewChatBackCallback]");
                NORVATECPanelAddressBookController.CurrentActiveChatPage = NORVATECPanelAddressBookController.ActiveChatPage.ChatList;
                addressBookDetailAreaProfileController.EnableBackButton(false);
                addressBookDetailAreaView.EnableChatViewUI(NORVATECPanelAddressBookController.ActiveTab.Chat);
                addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
            };
            addressBookNewChatController.OnNewChatButtonPress();
            addressBookDetailAreaEditChatMemberListController.NextButtonCallback = OnStartAChatNextButtonPress;
            // Old selections are cleared before drawing, so the picker opens with nothing
            // highlighted unless members are still recorded.
            addressBookDetailAreaEditChatMemberListController.ClearItems();
            OnGeneratePurposeFriendListCompleted(VRMeetingAddressBookDataManager.instance.FriendList);
        }

        /// <summary>
        /// Switches to the friend picking page, clears the friend search keyword and hands the rest
        /// to the group chat controller.
        /// </summary>
        public void OnStartAGroupChatButtonPress()
        {
            Debug.Log("[AddressBookChatListController][OnStartAGroupChatButtonPress]");
            NORVATECPanelAddressBookController.CurrentActiveChatPage = NORVATECPanelAddressBookController.ActiveChatPage.CreateChatFriendList;
            currentSearchFriendsKeyword = "";
            AddressBookNewGroupChatController.OnStartAGroupChatButtonPress();
           addressBookDetailAreaView.DisableContactDetailsViewUI();
            addressBookDetailAreaView.changeRightViewLayoutWidthForCreateChat();
        }

        /// <summary>
        /// Edits a group's members through the group chat controller. The page is set to friend
        /// picking, so Search routes keywords to friend search.
        /// </summary>
        public void EnableEditGroupChatMembersUI(IChat theCurrentChat, List<IUserRelationship> groupUserList)
        {
            Debug.Log("[AddressBookChatListController][ShowEditGroupChatMembersUI]");
            NORVATECPanelAddressBookController.CurrentActiveChatPage = NORVATECPanelAddressBookController.ActiveChatPage.CreateChatFriendList;
            currentSearchFriendsKeyword = "";
            AddressBookNewGroupChatController.EnableEditGroupChatMembersUI(theCurrentChat, groupUserList);
            addressBookDetailAreaView.changeRightViewLayoutWidthForCreateChat();
        }

        /// <summary>
        /// Member editing through the new-chat picker. Next leads to the edit confirmation, and
        /// every current member is recorded and highlighted before the user changes anything.
        /// </summary>
        public void ShowEditGroupChatMemberUI(IChat theCurrentChat, List<IUserRelationship> groupUserList)
        {
            Debug.Log("[AddressBookChatListController][ShowEditGroupChatMemberUI]");
            NORVATECPanelAddressBookController.CurrentActiveChatPage = NORVATECPanelAddressBookController.ActiveChatPage.CreateChatFriendList;
            currentSearchFriendsKeyword = "";
            addressBookNewChatView.EnableStartAChatUI(4, true);
            addressBookDetailAreaEditChatMemberListController.NextButtonCallback = OnEditChatGroupNextButtonPress;
            addressBookDetailAreaEditChatMemberListController.SetChat(theCurrentChat);
            addressBookDetailAreaEditChatMemberListController.ClearItems();
            addressBookDetailAreaView.changeRightViewLayoutWidthForCreateChat();
            ShowFriendList(VRMeetingAddressBookDataManager.instance.FriendList, groupUserList);
        }

        /// <summary>
        /// Closes the start-a-chat UI and restores the chat layout width. The current page is not
        /// changed here.
        /// </summary>
        public void DisableStartAChatUI()
        {
            Debug.Log("[AddressBookChatListController][DisableStartAChatUI]");
            addressBookNewChatController.DisableStartChatUIs();
            addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
        }

        /// <summary>
        /// Closes the group creation UI and returns the page to ChatList.
        /// </summary>
        public void DisableStartAGroupChatUI()
        {
            Debug.Log("[AddressBookChatListController][DisableStartAGroupChatUI]");
            NORVATECPanelAddressBookController.CurrentActiveChatPage = NORVATECPanelAddressBookController.ActiveChatPage.ChatList;
            addressBookNewGroupChatView.DisableStartAGroupChatUI();
            addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
        }

        // For start a chat room purpose
        // For starting a group chat purpose
        private void ShowFriendList(List<IUserRelationship> friends, string searchKeyword = null)
        {
            // Destroys the previous picker rows first, so repeated calls do not stack duplicates.
            if (friendGameObjectList != null && friendGameObjectList.Count > 0)
            {
                foreach (AddressBookContactChooseItemController item in friendGameObjectList)
                {
                    Destroy(item.gameObject);
                }
                friendGameObjectList.Clear();
            }
            
            // Copies the members already picked, so friends chosen before a redraw stay
            // highlighted after it.
            List<IUserRelationship> userList = new List<IUserRelationship>();
            userList.AddRange(addressBookDetailAreaEditChatMemberListController.getSelectdChatMembers());
            
            foreach (IUserRelationship friend in friends)
            {
                GameObject itemGo = addressBookChatListView.AddFriend(friend);
                if (itemGo != null)
                {
                    AddressBookContactChooseItemController chooseItem = itemGo.GetComponent<AddressBookContactChooseItemController>();
                    if (chooseItem != null)
                    {
                        chooseItem.selectedCallback = OnUserSelected;
                        chooseItem.SetUser(friend,true,true,searchKeyword);
                        friendGameObjectList.Add(chooseItem);
                        // Friends are matched to picked members by PreferredUsername, not by Iri.
                        // The first match highlights the row and stops the search.
                        foreach (IUserRelationship user in userList)
                        {
                            if (friend.PreferredUsername.Equals(user.PreferredUsername))
                            {
                                 chooseItem.ShowSelectedBackground(true);
                                 break;
                            }
                        }
                    }
                }
            }
        }
        
        // For create a chat group purpose
        // For Edit a chat group member purpose
        private void ShowFriendList(List<IUserRelationship> friends, List<IUserRelationship> groupUserList)
        {
            
            // The group variant clears the old rows, records every current group member as picked
            // and then highlights matching friends.
            if (friendGameObjectList != null && friendGameObjectList.Count > 0)
            {
                foreach (AddressBookContactChooseItemController item in friendGameObjectList)
                {
                    Destroy(item.gameObject);
                }
                friendGameObjectList.Clear();
            }
            // Each member is added through addChatMember, and the Next button is enabled once per
            // member. A group with no members leaves Next as it was.
            foreach (IUserRelationship user in groupUserList)
            {
                addressBookDetailAreaEditChatMemberListController.addChatMember(user);
                addressBookChatListView.SetCreateChatGroupNextButtonInteractable(true);
            }
            
            foreach (IUserRelationship friend in friends)
            {
                GameObject itemGo = addressBookChatListView.AddFriend(friend);
                if (itemGo != null)
                {
                    AddressBookContactChooseItemController chooseItem = itemGo.GetComponent<AddressBookContactChooseItemController>();
                    if (chooseItem != null)
                    {
                        chooseItem.selectedCallback = OnUserSelected;
                        chooseItem.SetUser(friend,true,true,null);
                        friendGameObjectList.Add(chooseItem);
                        // Highlighting again matches on PreferredUsername, so only group members
                        // who are also in the friend list get a visible row.
                        foreach (IUserRelationship user in groupUserList)
                        {
                            if (friend.PreferredUsername.Equals(user.PreferredUsername))
                            {
                                chooseItem.ShowSelectedBackground(true);
                                break;
                            }
                        }
                    }
                }
            }
        }
        
        private void ShowOrgMembersList(List<IUserRelationship> friends, string searchKeyword = null)
        {
            
            if (friendGameObjectList != null && friendGameObjectList.Count > 0)
            {
                foreach (AddressBookContactChooseItemController item in friendGameObjectList)
                {
                    Destroy(item.gameObject);
                }
                friendGameObjectList.Clear();
            }
            
            List<IUserRelationship> userList = new List<IUserRelationship>();
            userList.AddRange(addressBookDetailAreaEditChatMemberListController.getSelectdChatMembers());
            
            foreach (IUserRelationship friend in friends)
            {
                GameObject itemGo = addressBookChatListView.AddFriend(friend);
                if (itemGo != null)
                {
                    AddressBookContactChooseItemController chooseItem = itemGo.GetComponent<AddressBookContactChooseItemController>();
                    if (chooseItem != null)
                    {
                        chooseItem.selectedCallback = OnUserSelected;
                        chooseItem.SetUser(friend,true,true,searchKeyword);
                        friendGameObjectList.Add(chooseItem);
                        foreach (IUserRelationship user in userList)
                        {
                            if (friend.PreferredUsername.Equals(user.PreferredUsername))
                            {
                                chooseItem.ShowSelectedBackground(true);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the picker row for the user by preferred name and tries to record the user as
        /// picked. If the member controller refuses, for example a duplicate or a full list, the
        /// row is not highlighted and Next is left as it was.
        /// </summary>
        void OnUserSelected(IUserRelationship user)
        {
            Debug.Log("[AddressBookChatListController][OnUserSelected] Select user " + SyncStringUtils.GetHideString(user.PreferredUsername));
            
            foreach (AddressBookContactChooseItemController item in friendGameObjectList)
            {
                if (item.GetUserPreferredName() == user.PreferredUsername)
                {
                    bool isSelected = addressBookDetailAreaEditChatMemberListController.addChatMember(user);
                    if (!isSelected)
                    {
                        return;
                    }
                    item.ShowSelectedBackground(true);
                    addressBookChatListView.SetCreateChatGroupNextButtonInteractable(true);
                    break;
                }
            }
        }

        /// <summary>
        /// Removes the highlight from the user's row and disables Next once no members remain. The
        /// member itself is not removed from the member list controller here.
        /// </summary>
        public void OnUserUnSelected(IUserRelationship user)
        {
            Debug.Log("[AddressBookChatListController][OnUserUnSelected] Unselect user " + SyncStringUtils.GetHideString(user.PreferredUsername));
            
            foreach (AddressBookContactChooseItemController item in friendGameObjectList)
            {
                if (item.GetUserPreferredName() == user.PreferredUsername)
                {
                    
                    item.ShowSelectedBackground(false);
                    break;
                }
            }

            if (addressBookDetailAreaEditChatMemberListController.getChatMemberCount() == 0)
            {
                addressBookChatListView.SetCreateChatGroupNextButtonInteractable(false);
            }
        }
        
        /// <summary>
        /// More than one user starts the duplicate-group check, and exactly one opens a private
        /// chat. An empty selection does nothing.
        /// </summary>
        public void OnStartAChatNextButtonPress(IChat theChat,List<IUserRelationship> selectedUsers)
        {
            if (selectedUsers.Count > 1)
            {
                // Create a group chat
                checkChatGroupHasSameMembers(selectedUsers, OnCheckChatGroupHasSameMembersCompleted);              
            }
            else if(selectedUsers.Count == 1)
            {
                //Go to private chat room
                IUserRelationship userRelationship = selectedUsers[0];
                if (userRelationship != null)
                {
                    // The manager's copy of the chat is fetched first. Only when the chat has no
                    // row and the manager has none is a temporary one-member chat built.
                    IChat privateChat = VRMeetingAddressBookDataManager.instance.GetChatByIri(userRelationship.Iri);
                    
                    if (!iriAndChatItemDictionary.ContainsKey(userRelationship.Iri))
                    {
                        Debug.Log("[AddressBookChatListController][OnStartAChatNextButtonPress] Can't find the private chat in chat list.");
                        // When a row exists, the chat object still comes from the manager's lookup
                        // and not from the row.
                        if (privateChat == null)
                        {
                            Debug.Log("[AddressBookChatListController][OnStartAChatNextButtonPress] Can't find chat, so create temp chat.");
                            //temp chat
                            List<FriendGraph.Model.UserRelationship> member = new List<FriendGraph.Model.UserRelationship>();
                            member.Add((FriendGraph.Model.UserRelationship)userRelationship);
                            ChatMembers members = new ChatMembers(member, member.Count);
                            ReadStatus status = new ReadStatus(0, "");
                            privateChat = new FriendGraph.Model.Chat(
                                members, userRelationship.Name, null, "", ChatType.Private_Chat, userRelationship.Iri, status
                            );
                        }
                    }
                    // The chat is shown even if it is not in the list. It only gains a row once
                    // its data arrives through chat or note events.
                    addressBookDetailAreaRsrChatController.SetChat(NORVATECPanelAddressBookController.ActiveTab.Chat,privateChat, IsMutedChat(privateChat.TargetIri), "", false);
                    addressBookChatListView.StartAChatSuccessfulUI();
                    addressBookDetailAreaView.EnableChatViewUI(NORVATECPanelAddressBookController.ActiveTab.Chat);
                    addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
                    startChatCallback?.Invoke();
                }
            }
        }

        /// <summary>
        /// When no group has the same members, the naming dialog opens to create one. Otherwise the
        /// matching groups are listed, and the user may open one of them or cancel.
        /// </summary>
        private void OnCheckChatGroupHasSameMembersCompleted(bool findSameMembers, List<KeyValuePair<string, AddressBookChatItemController>> findChatItemList, List<IUserRelationship> selectedMembers)
        {
            if (!findSameMembers)
            {
                Debug.Log("[AddressBookChatListController][OnCheckChatGroupHasSameMembersCompleted] Has not find same members, show naming dialog.");
                createNewChatGroup(selectedMembers);
            }
            else
            {
                // There has already group chat that has exact the same chat members, show exist dialog.
                addressBookChatListView.enableChatGroupExistDialog(true);
                // Continue closes the dialog. A chosen item whose summary equals the marker string
                // leads to a new group being created, and any other item is opened as if it had
                // been tapped.
                addressBookExistChatGroupItemListController.continueButtonCallback = chatItem => {
                    addressBookChatListView.enableChatGroupExistDialog(false);
                    if (chatItem.Value.ChatSummary == "fake_group_chat_20231109") //Isn't real chatGroup
                    {
                        createNewChatGroup(selectedMembers);
                    }
                    else
                    {
                        NORVATECPanelAddressBookController.CurrentActiveChatPage = NORVATECPanelAddressBookController.ActiveChatPage.ChatList;
                        // Pressing the row goes through its selectedCallback into OnChatSelected,
                        // so the detail view loads as on a normal tap.
                        chatItem.Value.OnChatPressed();
                        addressBookChatListView.StartAChatSuccessfulUI();
                        addressBookDetailAreaView.EnableChatViewUI(NORVATECPanelAddressBookController.ActiveTab.Chat);
                        addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
                    }};
                addressBookExistChatGroupItemListController.cancelButtonCallback = () =>
                {
                    Debug.Log("[AddressBookChatListController][OnChatExistCancelButtonPress]");
                    addressBookChatListView.enableChatGroupExistDialog(false);
                };
                
                // Hands the dialog its own copy, so later changes to the scan result do not change
                // what it shows.
                List<KeyValuePair<string, AddressBookChatItemController>> addExistChatItemList = new List<KeyValuePair<string, AddressBookChatItemController>>();
                addExistChatItemList.AddRange(findChatItemList);
                addressBookExistChatGroupItemListController.addExistChatGroup(addExistChatItemList);
            }
        }

        /// <summary>
        /// Builds a default group name from the selected members' names joined by ", ", capped at
        /// 30 characters, and opens the naming dialog with it. OK creates the group with the
        /// members picked in the member list controller.
        /// </summary>
        private void createNewChatGroup(List<IUserRelationship> selectedUserList)
        {
            Debug.Log("[AddressBookChatListController][createNewChatGroup]");
            targetGroupChatName = "";
            // With three 12-character names: the first gives 0+12+1=13<30 and the text becomes 14
            // long; the second gives 14+12+1=27<30 and the text becomes 28 long; the third gives
            // 41, so 28+12-30=10 characters are cut and its first 2 are added, ending at exactly
            // 30.
            for (int userCount = 0; userCount < selectedUserList.Count; userCount++)
            {
                if (targetGroupChatName.Length + selectedUserList[userCount].Name.Length + 1 < MAX_TAG_NAME_LENGTH)
                {
                    targetGroupChatName += selectedUserList[userCount].Name + (userCount + 1 >= selectedUserList.Count ? "" : ", ");
                }
                else
                {
                    Debug.Log("[AddressBookChatListController][createNewChatGroup] chat group: " + targetGroupChatName + ", add: " + selectedUserList[userCount].Name);
                    // Math.Max stops the cut from going negative. The loop condition keeps the
                    // text at 30 characters or fewer, so the cut never exceeds the name's length.
                    int exceedCharacterCount = Math.Max(0, targetGroupChatName.Length + selectedUserList[userCount].Name.Length - MAX_TAG_NAME_LENGTH);
                    Debug.Log(string.Format("[AddressBookChatListController][createNewChatGroup] exceed char count: {0}", exceedCharacterCount));
                    string lastChatName = selectedUserList[userCount].Name.Substring(0, selectedUserList[userCount].Name.Length - exceedCharacterCount);
                    targetGroupChatName += lastChatName;
                    break;
                }
            }
            // The dialog itself also enforces MAX_TAG_NAME_LENGTH on whatever the user types.
            addressBookDialogManager.OpenEditChatNameDialogDialog("STRING_AddressBook_Chat_Dialog_Group_Create_Title", "STRING_AddressBook_Chat_Dialog_Group_Create_Message",
            "STRING_AddressBook_Chat_Select_Members_Next_Btn", "STRING_AddressBook_Chat_Dialog_Group_Create_Back_Btn", "STRING_AddressBook_Chat_Edit_Group_Name_Exceed_Limit", "STRING_AddressBook_Chat_Edit_Group_Name_Warning",
            targetGroupChatName ,MAX_TAG_NAME_LENGTH,
            OnChatNamingOkButtonPress, 
            OnChatNamingCancelButtonPress);
        }


        /// <summary>
        /// Public entry for the duplicate-group check. Its result always goes to
        /// OnCheckChatGroupHasSameMembersCompleted.
        /// </summary>
        public void CheckChatGroupHasSameMembers(List<IUserRelationship> members)
        {
            checkChatGroupHasSameMembers(members, OnCheckChatGroupHasSameMembersCompleted);
        }

        /// <summary>
        /// Only one scan runs at a time. A new call stops the old one, so only the newest selection
        /// ever reaches the callback.
        /// </summary>
        private void checkChatGroupHasSameMembers(List<IUserRelationship> selectedMemberList, Action<bool, List<KeyValuePair<string, AddressBookChatItemController>>, List<IUserRelationship>> completedCallback)
        {
            if (checkChatGroupHasSameMembersCoroutine != null)
            {
                StopCoroutine(checkChatGroupHasSameMembersCoroutine);
            }
            checkChatGroupHasSameMembersCoroutine = DoCheckChatGroupHasSameMembersCoroutine(selectedMemberList, completedCallback);
            StartCoroutine(checkChatGroupHasSameMembersCoroutine);
        }

        /// <summary>
        /// Scans every row for a group whose members are exactly the selection plus the current
        /// user. It reports whether any were found, the matches sorted by newest last note first,
        /// and the selection it was given.
        /// </summary>
        private IEnumerator DoCheckChatGroupHasSameMembersCoroutine(List<IUserRelationship> selectedMemberList, Action<bool, List<KeyValuePair<string, AddressBookChatItemController>>, List<IUserRelationship>> completedCallback)
        {
            // Waits one frame before scanning, so the call that started it returns first.
            yield return null;
            bool hasSameMembers = false;
            List<KeyValuePair<string, AddressBookChatItemController>> hasSameMemberChatItemList = new List<KeyValuePair<string, AddressBookChatItemController>>();

            List<IUserRelationship> otherMembers = new List<IUserRelationship>();
            foreach (KeyValuePair<string, AddressBookChatItemController> item in iriAndChatItemDictionary)
            {
                // Only group chats can match. Private rows are skipped at once.
                if (item.Value.ChatType != ChatType.Group_Chat)
                {
                    hasSameMembers = false;
                    continue;
                }
                // Member counts must agree, with one extra member for the current user. Selecting
                // 2 users checks only groups of 3.
                if (item.Value.ChatMembers.Count != selectedMemberList.Count + 1)
                {
                    Debug.Log("[AddressBookChatListController][DoCheckChatGroupHasSameMemberCoroutine] members number dones not match, don't need to find the same member.");
                    hasSameMembers = false;
                    continue;
                }
                otherMembers.Clear();
                otherMembers.AddRange(item.Value.ChatMembers);
                hasSameMembers = true;
                // Each group member must be either a selected user, matched by PreferredUsername,
                // or the current user. Group {me, B, C} matches the selection {B, C}, while {me,
                // B, D} fails at D.
                foreach (IUserRelationship existMember in otherMembers)
                {
                    if (!selectedMemberList.Exists(x => x.PreferredUsername == existMember.PreferredUsername))
                    {
                        if (existMember.Iri != VRMeetingAddressBookDataManager.instance.Me.Iri)
                        {
                            hasSameMembers = false;
                            break;
                        }
                    }
                }
                if (hasSameMembers)
                {
                    Debug.Log("[AddressBookChatListController][DoCheckChatGroupHasSameMemberCoroutine] Find the chat has the same members.");
                    hasSameMemberChatItemList.Add(item);
                }
            }

            // The running flag is recomputed from the match list, so its value from the last row
            // does not matter.
            hasSameMembers = hasSameMemberChatItemList.Count > 0;
            if (hasSameMembers)
            {
                // The negated comparison sorts by last note CreateTime in descending order,
                // putting the most recently active match first.
                hasSameMemberChatItemList.Sort((x, y) => -x.Value.ChatNote.CreateTime.CompareTo(y.Value.ChatNote.CreateTime));
            }
            completedCallback?.Invoke(hasSameMembers, hasSameMemberChatItemList, selectedMemberList);
        }

        /// <summary>
        /// Asks the user to confirm the edited members, then applies the changes with
        /// editChatGroupMembers. Cancel only logs.
        /// </summary>
        public void OnEditChatGroupNextButtonPress(IChat theCurrentChat, List<IUserRelationship> theEditedUsers)
        {
            addressBookDialogManager.OpenCommonConfirmOrcancelDialog(
                "STRING_AddressBook_Chat_Dialog_Group_Select_Members_Confirm_Title",  
                "", 
                "STRING_AddressBook_Chat_Dialog_Group_Select_Members_Confirm_Message", 
                "", 
                "STRING_AddressBook_Chat_Dialog_Group_Select_Members_Confirm_Save_Btn",  
                "", 
                "STRING_AddressBook_Chat_Dialog_Group_Already_Exists_Cancel_Btn", 
                "", 
                ()=>{
                    Debug.Log("[AddressBookChatListController][OnEditChatGroupNextButtonPress] confirm edit.");
                    this.editChatGroupMembers(theCurrentChat, theEditedUsers);
                }, 
                OnEditGroupMembersCancel);
                void OnEditGroupMembersCancel()
                {
                    Debug.Log("[AddressBookChatListController][OnEditChatGroupNextButtonPress] cancel edit");
                }
        }
        /// <summary>
        /// Works out the member changes by PreferredUsername and sends them. Each removed user gets
        /// its own remove request, and all added users go in one add request. With original {A, B,
        /// C} and edited {A, C, D}, B is removed and D is added.
        /// </summary>
        public void editChatGroupMembers(IChat theCurrentChat, List<IUserRelationship> theEditedUsers)
        {
            // list original users.
            List<IUserRelationship> groupUserList = new List<IUserRelationship>();
            groupUserList.AddRange(theCurrentChat.Member.Data);
            // compare users number, find the users should be removed, find the users should be added.
            List<IUserRelationship> removeUserList = new List<IUserRelationship>();
            List<IUserRelationship> addUserList = new List<IUserRelationship>();
            foreach (IUserRelationship originalUser in groupUserList)
            {
                if (!theEditedUsers.Exists(x => x.PreferredUsername == originalUser.PreferredUsername))
                {
                    removeUserList.Add(originalUser);
                }
            }
            foreach (IUserRelationship editedUser in theEditedUsers)
            {
                if (!groupUserList.Exists(x => x.PreferredUsername == editedUser.PreferredUsername))
                {
                    addUserList.Add(editedUser);
                }
            }
            // print
            foreach (IUserRelationship originalUser in groupUserList)
            {
                Debug.Log("[AddressBookChatListController][editChatGroupMembers] originalUser: " + originalUser.Name);
            }
            foreach (IUserRelationship editedUser in theEditedUsers)
            {
                Debug.Log("[AddressBookChatListController][editChatGroupMembers] editedUser: " + editedUser.Name);
            }
            foreach (IUserRelationship removedUser in removeUserList)
            {
                Debug.Log("[AddressBookChatListController][editChatGroupMembers] Remove: " + removedUser.Name);
            }
            foreach (IUserRelationship addedUser in addUserList)
            {
                Debug.Log("[AddressBookChatListController][editChatGroupMembers] Add: " + addedUser.Name);
            }

            // The picker closes before any request is sent. Results appear later through the
            // result screen.
            addressBookChatListView.StartAChatSuccessfulUI();
            addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
            
            // remove member
            foreach (IUserRelationship removedUser in removeUserList)
            {
                Debug.Log("[AddressBookChatListController][remove user] " + removedUser.Name);
                // Removals run in parallel and are not ordered against the add request. Each
                // success opens the result screen again.
                VRMeetingAddressBookDataManager.instance.RemoveGroupChatMember(theCurrentChat, removedUser, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                    onCompleted: (session, requestTime, response) =>
                    {
                        // The reply's Success, Fail and Duplicate lists are flattened to text only
                        // for the log.
                        string duplicate = ParseListResult(response.Duplicate);
                        string fail = ParseListResult(response.Fail);
                        string success = ParseListResult(response.Success);
                        Debug.Log("[AddressBookChatListController][OnRemoveMemberComplete] Success:" + success + ", Fail:" + fail + ", Duplicate:" + duplicate);
                        addressBookDetailAreaView.EnableIviteGroupChatMemberRequestResultUI(()=>{
                            addressBookDetailAreaView.EnableChatViewUI(NORVATECPanelAddressBookController.ActiveTab.Chat);
                        });
                    },

                    onFailed: (session, requestTime, errorResponse) =>
                    {
                        Debug.Log($"[AddressBookChatListController][OnRemoveMemberFailed] {requestTime}");
                        
                    });
            }
            
            // create member
            if (addUserList.Count > 0)
            {
                // The loading screen shows only when users are added. A removal-only edit shows no
                // loader.
                addressBookDetailAreaView.EnableLoadingScreen(NORVATECPanelAddressBookController.ActiveTab.Chat);
                Debug.Log($"[AddressBookChatListController][OnEditChatGroupNextButtonPress] user counts:{addUserList.Count}");
                VRMeetingAddressBookDataManager.instance.CreateGroupChatMember(theCurrentChat, addUserList.ToArray(), DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                    onCompleted: (session, requestTime, response) =>
                    {
                        Debug.Log("[AddressBookChatListController][editChatGroupMembers][OnInvteUserToGroupSuccess] Success. GroupName:" + SyncStringUtils.GetHideString(theCurrentChat.Name));
                        addressBookDetailAreaView.EnableIviteGroupChatMemberRequestResultUI(()=>{
                            addressBookDetailAreaView.EnableChatViewUI(NORVATECPanelAddressBookController.ActiveTab.Chat);
                        });
                    },
                onFailed: (session, requestTime, errorResponse) =>
                {
                    Debug.Log("[AddressBookChatListController][editChatGroupMembers][OnInvteUserToGroupFail] Fail. GroupName: " + SyncStringUtils.GetHideString(theCurrentChat.Name));
                    addressBookDetailAreaView.EnableChatViewUI(NORVATECPanelAddressBookController.ActiveTab.Chat);

                });
            }
        }

        /// <summary>
        /// Joins strings with ", " and no trailing separator, so ["x", "y"] becomes "x, y" and an
        /// empty list becomes "".
        /// </summary>
        private string ParseListResult(List<string> values)
        {
            string result = "";
            for (int listCount = 0; listCount < values.Count; listCount++)
            {
                result += values[listCount] + (listCount + 1 >= values.Count ? "" : ", ");
            }
            return result;
        }
        
        /// <summary>
        /// Creates the group with the name from the dialog and the members picked in the member
        /// list controller.
        /// </summary>
        public void OnChatNamingOkButtonPress(string chatGroupName)
        {
            createChatGroup(chatGroupName, addressBookDetailAreaEditChatMemberListController.getSelectdChatMembers());
        }

        public void OnChatNamingCancelButtonPress()
        {
        }

        /// <summary>
        /// Closes the picker, then creates the group on the server. On success a result screen is
        /// shown, and closing it opens the new chat in the detail area. On failure the detail area
        /// returns to the empty state.
        /// </summary>
        public void createChatGroup(string chatGroupName, List<IUserRelationship> theUsers)
        {
            targetGroupChatName = chatGroupName;
            addressBookChatListView.StartAChatSuccessfulUI();
            addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
            Debug.Log("[AddressBookChatListController][createChatGroup] " + targetGroupChatName);
            // The picker is already closed when an empty member list stops the call here.
            if (theUsers.Count <= 0)
            {
                Debug.LogError("[AddressBookChatListController][createChatGroup] User count unexpected.");
                return;
            }

            // The create request takes an array, so the list is copied into one.
            IUserRelationship[] theUsersList = new IUserRelationship[theUsers.Count];
            for (int i = 0; i < theUsers.Count; i++)
            {
                theUsersList[i] = theUsers[i];
            }
            
            // The page is set to ChatList before the request, so chat events arriving meanwhile
            // are handled as on the list page.
            NORVATECPanelAddressBookController.CurrentActiveChatPage = NORVATECPanelAddressBookController.ActiveChatPage.ChatList;
            addressBookDetailAreaView.EnableLoadingScreen(NORVATECPanelAddressBookController.ActiveTab.Chat);
            Debug.Log($"[AddressBookChatListController][createChatGroup] GroupName:{SyncStringUtils.GetHideString(chatGroupName)}, user counts:{theUsers.Count}");
            VRMeetingAddressBookDataManager.instance.CreateGroupChat(chatGroupName, chatGroupName, theUsersList, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                onCompleted: (session,  requestTime, response) =>
                {
                    Debug.Log("[AddressBookChatListController][createChatGroup][OnCreateGroupChatSuccess] GroupName:" + SyncStringUtils.GetHideString(chatGroupName));
                    addressBookDetailAreaView.EnableCreateGroupChatRequestResultUI(()=>{
                        addressBookDetailAreaView.EnableChatViewUI(NORVATECPanelAddressBookController.ActiveTab.Chat);
                        // The server's returned chat is shown directly; its row comes from later
                        // chat events.
                        addressBookDetailAreaRsrChatController.SetChat(NORVATECPanelAddressBookController.ActiveTab.Chat, response , IsMutedChat(response.TargetIri), "", false);
                    });
                },

                onFailed: (session, requestTime,errorResponse) =>
                {
                    Debug.Log("[AddressBookChatListController][createChatGroup][OnCreateGroupChatFail] GroupName: " + SyncStringUtils.GetHideString(chatGroupName) + ", Msg = " + errorResponse.Msg);
                    addressBookDetailAreaView.EnableEmptyChatUI("STRING_AddressBook_Chat_DetailEmpty_Title");

                });
        }

        /// <summary>
        /// Applies a nickname change to every row's member data. It does this only on the Chat tab
        /// and only for nickname updates that carry a user.
        /// </summary>
        private void OnFriendGraphFriendListUpdateItem(FriendGraphFriendListUpdateItem arg1)
        {
            Debug.Log(string.Format("[AddressBookChatListController][OnFriendGraphFriendListUpdateItem] arg1.targetUI={0} ", arg1.targetUI));
            
            if (arg1 != null && arg1.targetUser != null)
            {
                if (VRMeeting.Events.FriendGraph.TargetUI.NICKNAME == arg1.targetUI)
                {
                    if (NORVATECPanelAddressBookController.isTab(NORVATECPanelAddressBookController.ActiveTab.Chat))
                    {
                        foreach (KeyValuePair<string, AddressBookChatItemController> item in iriAndChatItemDictionary)
                        {
                            // Every row is given the change; each row decides whether the user
                            // belongs to it.
                            item.Value.UpdateChatMemberData(arg1.targetUser, arg1.nickName);
                        }
                    }
                }
            }
        }
    }
}
