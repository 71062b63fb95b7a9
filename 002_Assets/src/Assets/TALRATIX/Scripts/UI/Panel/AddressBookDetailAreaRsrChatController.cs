/*
 * Runs the chat pane of the address book detail area: it shows one chat at a time in a recycling
 * scroll list, caches notes per chat, and sends messages typed on a spawned keyboard. SetChat
 * resets the pane, titles it and requests the chat's notes; results are cached in chatNotesDict,
 * rendered by AddOlderChatMessages with day separators, and reported read. When the list recycles
 * at its tail, GetNotesBeforeLatestNote loads an older page, and notesRequestInfo allows only one
 * such request at a time. Event bus handlers, registered only while the component is enabled, add
 * live notes, drop caches of removed chats and show or hide the input by friendship. Option
 * buttons close menus and pass currentChat to delegates that the owner assigns.
 */
using PolyAndCode.UI;
using PolyAndCode.UI.RecyclingSystem;
using UnityEngine.UI;
using SmartLocalization;
using System.Collections.Generic;
using FriendGraph;
using FriendGraph.Model;
using VRMeeting;
using VRMeeting.AddressBook;
using VRMeeting.Menu;
using VRMeeting.SyncUiObj;
using VRMeeting.Altatro.TALRATIX.Events;
using VRMeeting.NORVATEC.UI.Panel.MeetingOptions;
using VRMeeting.Events;
using VRMeeting.Events.FriendGraph;
using VRMeeting.Altatro.UI;
using UnityEngine;
using CommonComponent.VRUI;
using CommonComponent;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.SessionEvents;
using VRMeeting.Events.NORVATEC;
using VRMeeting.Events.VRM;
using System;
using System.Linq;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    using Note = FriendGraph.Model.Note; // VRMeeting.Note (the note device's namespace) would hide it.

    /// <summary>
    /// Most handlers below return early or log an error while currentChat is null, so SetChat with
    /// a real chat must run before sending, options or history loading do anything.
    /// </summary>
    public class AddressBookDetailAreaRsrChatController : MonoBehaviour
    {
        [SerializeField] private AddressBookDetailAreaProfileController addressBookDetailAreaProfileController;
        [SerializeField] private AddressBookDetailAreaView             addressBookDetailAreaView;
        [SerializeField] private AddressBookDialogManager              addressBookDialogManager;

        [SerializeField] private BaseKeyBoardSpawner                   keyboardSpawner;

        [SerializeField] private PDSUGUIViewportHelper                 pDSUGUIViewportHelper;

        /// <summary>
        /// Delegates assigned by the owner for the options menu; each press handler closes the menu
        /// first and invokes its delegate with currentChat only when the delegate is set.
        /// </summary>
        public System.Action<IChat>                                    pressProfileCallback;
        public System.Action<IChat>                                    pressMuteOrUnmuteCallback;
        public System.Action<IChat>                                    pressDeleteCallback;
        public System.Action<IChat>                                    pressGroupProfileCallback;
        public System.Action<IChat>                                    pressGroupMuteOrUnmuteCallback;
        public System.Action<IChat>                                    pressEditGroupNameCallback;
        public System.Action<IChat>                                    pressLeaveGroupCallback;
        public System.Action<IChat>                                    pressEditGroupMembersCallback;

        public string                                                  CurrentChatIri { get { return currentChatIri; } }

        public IChat                                                   CurrentChat { get { return currentChat; } }

        /// <summary>
        /// Mirrors bMuted, which SetChat takes from its argument and OnOptionsButtonPress copies
        /// into the view before the options menu opens.
        /// </summary>
        public bool                                                    ChatMute       { get { return bMuted; } set { bMuted = value; } }

        /// <summary>
        /// Read from settings in OnEnable and changed by the two send-option buttons; within this
        /// class it is used only to mark the chosen mode in the option popup.
        /// </summary>
        private bool                                                   isMessageSendByEnter            = true;
        private int                                                    retrieveFirstTimeNoteNumberPerPage = 50;
        /// <summary>
        /// Page size passed to GetNotesBeforeNote; AddOlderChatMessages also compares the length of
        /// the list it renders with this value to decide whether to close the oldest day with a
        /// separator.
        /// </summary>
        private int                                                    retrieveHistoryNoteNumberPerPage   = 50;
        private long                                                   lastGetNoteRequestTime;
        /// <summary>
        /// Draft being composed. The edit box may show the localized hint instead, so an empty
        /// draft means no message even when the box shows text.
        /// </summary>
        private string                                                 editingChatMessage              = "";

        private string                                                 currentChatIri;
        private IChat                                                  currentChat;

        /// <summary>
        /// Item controllers of rendered messages: a Language change re-localizes their System
        /// items, UpdateChatData re-resolves the senders of their User items, and the lookups below
        /// search them by Iri.
        /// </summary>
        private List<AddressBookChatMessageItemController>             messagesItemList                = new List<AddressBookChatMessageItemController>();

        /// <summary>
        /// Key for day separators: month/day/year with two-digit month and day, so notes from the
        /// same local day share one key.
        /// </summary>
        private const string                                           TIMELINE_FORMAT                 = "MM/dd/yyyy";
        /// <summary>
        /// Chat and start time of the latest note request, so OnScrollToTop can tell whether that
        /// request has finished.
        /// </summary>
        private NoteRequestInfo                                        notesRequestInfo                = new NoteRequestInfo();
        /// <summary>
        /// Per-chat note cache keyed by the chat's TargetIri; each ChatNotes list is kept newest
        /// first.
        /// </summary>
        private Dictionary<string, ChatNotes>                          chatNotesDict                   = new Dictionary<string, ChatNotes>();
        /// <summary>
        /// Date keys of separators already created for the chat on screen; SetChat clears it and
        /// AddChatTimeLine fills it, so one key yields one separator.
        /// </summary>
        private Dictionary<string, string>                             timeLineDict                    = new Dictionary<string, string>();
        private float                                                  lastSetChatTime;
        private string                                                 friendUserId;

        /// <summary>
        /// Kept in a field so the same delegate instance is handed back each time listening
        /// restarts after a history request.
        /// </summary>
        private System.Action<RecyclingState>                          OnScrollToTopCallback;

        private bool                                                   bMuted                          = false;

        /// <summary>
        /// Static, so these fields are shared by every instance of this controller;
        /// isRetrievingNotes is set while a history request is in flight, and the float fields only
        /// feed timing logs.
        /// </summary>
        private static float                                           startGetNotesTime;
        private static bool                                            isRetrievingNotes;
        private static float                                           startAddChatMsgTime;
        private static float                                           startRefreshToRsrTime;

        /// <summary>
        /// Sets all eight option delegates to null, so later option presses only close the menu.
        /// </summary>
        public void ClearCallback()
        {
            pressProfileCallback           = null;
            pressMuteOrUnmuteCallback      = null;
            pressDeleteCallback            = null;
            pressGroupProfileCallback      = null;
            pressGroupMuteOrUnmuteCallback = null;
            pressEditGroupNameCallback     = null;
            pressLeaveGroupCallback        = null;
            pressEditGroupMembersCallback  = null;
        }

        /// <summary>
        /// Also runs on each OnEnable, so the chat view is re-localized whenever the pane is shown
        /// again.
        /// </summary>
        public void ChangeChatViewLanguage()
        {
            addressBookDetailAreaView.ChangeRsrChatViewLanguage();
        }

        /// <summary>
        /// Each registration here is undone in OnDisable, so the bus handlers run only while the
        /// pane is enabled.
        /// </summary>
        private void OnEnable()
        {
            ChangeChatViewLanguage();
            // The send mode is re-read on every enable, so a change saved elsewhere applies the
            // next time the pane opens.
            isMessageSendByEnter = NORVATECSettingsUtils.IsChatMessageSendByEnter();

            CommonComponent.EventBus.StartListeningEvent<FriendGraphChatsChanged>(OnFriendGraphChatsChanged);
            CommonComponent.EventBus.StartListeningEvent<FriendGraphNoteChanged>(OnFriendGraphNoteChanged);
            CommonComponent.EventBus.StartListeningEvent<FriendGraphFriendListChanged>(OnFriendGraphFriendListChanged);
            CommonComponent.EventBus.StartListeningEvent<NORVATECSettingsChangedEvent>(OnLanguageSettingsChanged);
            CommonComponent.EventBus.StartListeningEvent<Tutorial.Event.SettingPanelOpenCloseEvent>(OnSettingPanelOpenCloseEvent);
        }

        /// <summary>
        /// Removes the same five handlers OnEnable added, so a disabled pane receives no chat,
        /// note, friend or settings events.
        /// </summary>
        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<FriendGraphChatsChanged>(OnFriendGraphChatsChanged);
            CommonComponent.EventBus.StopListeningEvent<FriendGraphNoteChanged>(OnFriendGraphNoteChanged);
            CommonComponent.EventBus.StopListeningEvent<FriendGraphFriendListChanged>(OnFriendGraphFriendListChanged);
            CommonComponent.EventBus.StopListeningEvent<NORVATECSettingsChangedEvent>(OnLanguageSettingsChanged);
            CommonComponent.EventBus.StopListeningEvent<Tutorial.Event.SettingPanelOpenCloseEvent>(OnSettingPanelOpenCloseEvent);
        }

        /// <summary>
        /// Only a Language change matters; System-type items are re-localized and all other items
        /// keep their text.
        /// </summary>
        private void OnLanguageSettingsChanged(NORVATECSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                foreach (AddressBookChatMessageItemController tmpItemController in messagesItemList)
                {
                    if (tmpItemController.ItemType == AddressBookChatMessageItemType.System)
                    {
                        tmpItemController.ChangeLanguage();
                    }
                }
            }
        }

        /// <summary>
        /// Drops the cache entry of each removed chat; the ContainsKey check skips chats that were
        /// never cached, and the list on screen is left as it is.
        /// </summary>
        private void OnFriendGraphChatsChanged(FriendGraphChatsChanged theEvent)
        {
            foreach (IChat tempChat in theEvent.removedChats)
            {
                if (chatNotesDict.ContainsKey(tempChat.TargetIri))
                {
                    chatNotesDict.Remove(tempChat.TargetIri);
                }
            }
        }

        private void OnFriendGraphNoteChanged(FriendGraphNoteChanged theEvent)
        {
            // Every changed note is cached, even for chats not on screen, so
            // GetCurrentLatestNoteIri and later history renders see it.
            AddNoteToCache(theEvent.chatIri, theEvent.note);

            // Only a note for the chat on screen reaches the list; notes for other chats stay in
            // the cache.
            if (currentChat != null && theEvent.chatIri == currentChat.TargetIri)
            {
                string debugString = "[AddressBookDetailAreaRsrChatController][OnFriendGraphNoteChanged]"
                                                    + " Note changed. chat:" + SyncStringUtils.GetHideString(currentChat.Name, 3);
                Debug.Log(debugString);

                // CreateTime is Unix milliseconds; it becomes a local date so the key matches the
                // keys AddOlderChatMessages builds.
                DateTime noteTime = DateTimeOffset.FromUnixTimeMilliseconds(theEvent.note.CreateTime).UtcDateTime.ToLocalTime();
                string noteTimeString = noteTime.ToString(TIMELINE_FORMAT);
                // The first note of a new local day pushes its separator to the dataset before the
                // note itself is added.
                if (!timeLineDict.ContainsKey(noteTimeString))
                {
                    AddChatTimeLine(noteTimeString, true);
                }

                AddNewMessage(theEvent.note);

                // Own notes are not reported; a note from someone else is reported read at once
                // because its chat is on screen.
                if (!IsSendByMe(theEvent.note))
                {
                    ReadNotes(theEvent.chatIri, theEvent.note);
                }
            }
        }

        /// <summary>
        /// Opening or closing the settings panel hides both the message-option popup and the chat
        /// options menu; nothing happens when the view reference is missing.
        /// </summary>
        private void OnSettingPanelOpenCloseEvent(Tutorial.Event.SettingPanelOpenCloseEvent theEvent)
        {
            if (addressBookDetailAreaView == null) { return; }

            addressBookDetailAreaView.SetRsrChatMessageOptionActive(false);
            addressBookDetailAreaView.DisableRsrChatOptionsMenu();
        }

        /// <summary>
        /// Reports one note as read, stamped with the current Unix milliseconds. Success raises
        /// AddressbookReadNoteCompleteEvent with the chat, note and request time; failure only
        /// logs. A null or empty chat Iri, a null note or a note without an Iri is rejected with an
        /// error log and no request.
        /// </summary>
        private void ReadNotes(string chatIri, INote theNote)
        {
            if (!string.IsNullOrEmpty(chatIri) && theNote != null && !string.IsNullOrEmpty(theNote.Iri))
            {
                VRMeetingAddressBookDataManager.instance.ReadNotes(chatIri, theNote, System.DateTimeOffset.Now.ToUnixTimeMilliseconds(), OnReadNotesCompleted, OnReadNotesFailed);

                void OnReadNotesCompleted(FriendGraphSession session, long requestTime)
                {
                    Debug.Log("[AddressBookDetailAreaRsrChatController][ReadNotes][OnReadNotesCompleted] chatIri:" + chatIri);

                    EventBus.TriggerEvent<AddressbookReadNoteCompleteEvent>(new AddressbookReadNoteCompleteEvent(chatIri, theNote, requestTime));
                }

                void OnReadNotesFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
                {
                    Debug.LogError("[AddressBookDetailAreaRsrChatController][ReadNotes][OnReadNotesFailed]");
                }
            }
            else
            {
                Debug.LogError("[AddressBookDetailAreaRsrChatController][ReadNotes] Unexpect case.");
            }
        }

        /// <summary>
        /// A friend-list change can add or remove the other person of a private chat, so the input
        /// is shown or hidden by current friendship; group chats are left alone.
        /// </summary>
        private void OnFriendGraphFriendListChanged(FriendGraphFriendListChanged theEvent)
        {
            if (currentChat != null)
            {
                if (currentChat.Type == ChatType.Private_Chat)
                {
                    // Find returns the first member who is not the local user, or null when there
                    // is none, in which case nothing changes.
                    var chatTargetUserRelationship = currentChat.Member.Data.Find(x => x.Iri != VRMeetingAddressBookDataManager.instance.Me.Iri);

                    if (chatTargetUserRelationship != null)
                    {
                        var isFriend = VRMeetingAddressBookDataManager.instance.IsUserMyFriend(chatTargetUserRelationship.PreferredUsername);
                        Debug.Log(string.Format("[AddressBookDetailAreaRsrChatController][OnFriendGraphFriendListChanged] name:{0}, isFriend:{1}", SyncStringUtils.GetHideString(chatTargetUserRelationship.Name, 3), isFriend));
                        addressBookDetailAreaView.SetRsrChatMessageInputVisible(isFriend, chatTargetUserRelationship.Name);
                    }
                }
            }
        }

        /// <summary>
        /// A note without a sender counts as not sent by the local user.
        /// </summary>
        private bool IsSendByMe(INote theNote)
        {
            if (theNote.Sender != null && theNote.Sender.Iri == VRMeetingAddressBookDataManager.instance.Me.Iri)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates the chat's cache entry on first use, then defers to ChatNotes.AddNewNote, which
        /// drops notes already present.
        /// </summary>
        private void AddNoteToCache(string chatIri, INote theNote)
        {
            Debug.Log("[AddressBookDetailAreaRsrChatController][AddNoteToCache]");

            if (!chatNotesDict.ContainsKey(chatIri))
            {
                chatNotesDict.Add(chatIri, new ChatNotes());
            }

            chatNotesDict[chatIri].AddNewNote(theNote);
        }

        /// <summary>
        /// Notes of one chat, ordered by CreateTime with the newest first.
        /// </summary>
        class ChatNotes
        {
            public long          lastUpdateTime;
            public List<INote>   notes = new List<INote>();

            public void AddNewNote(INote theNote)
            {
                // lastUpdateTime is refreshed before the duplicate check, so it changes even when
                // the note is dropped.
                this.lastUpdateTime = System.DateTimeOffset.Now.ToUnixTimeMilliseconds();
                foreach (var note in notes)
                {
                    // A note whose Iri is already cached is dropped, so repeated events or
                    // overlapping pages add nothing.
                    if (note.Iri == theNote.Iri)
                    {
                        return;
                    }
                }

                if (notes.Count == 0)
                {
                    notes.Add(theNote);
                }
                else
                {
                    // Inserts before the first cached note that is not newer, so equal times put
                    // the new note first. Example: times [300, 200, 100] and a new 250 give index
                    // 0 (250 < 300), then index 1 (250 >= 200), so it lands at 1: [300, 250, 200,
                    // 100]; a new 50 reaches the last index and is appended.
                    for (int index = 0; index < notes.Count; index++)
                    {
                        if (theNote.CreateTime >= notes[index].CreateTime)
                        {
                            notes.Insert(index, theNote);
                            break;
                        }
                        else
                        {
                            if (index + 1 >= notes.Count)
                            {
                                notes.Add(theNote);
                                break;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// CreateTime of the newest cached note (index 0), or 0 for an empty list.
            /// </summary>
            private long firstNoteTime
            {
                get
                {
                    if (notes.Count > 0)
                    {
                        return notes[0].CreateTime;
                    }
                    return 0;
                }
            }

            /// <summary>
            /// CreateTime of the oldest cached note (last index), or 0 for an empty list.
            /// </summary>
            private long lastNoteTime
            {
                get
                {
                    if (notes.Count > 0)
                    {
                        return notes[notes.Count - 1].CreateTime;
                    }
                    return 0;
                }
            }
        }

        /// <summary>
        /// Describes one outstanding request: the chat, the time it was sent and the time its
        /// completion was reported. A request counts as finished once endTime &gt;= startTime for
        /// the same chat.
        /// </summary>
        class NoteRequestInfo
        {
            public string chatIri = "";

            public long startTime;
            public long endTime;

            /// <summary>
            /// Zeroing startTime makes SetEndTime refuse every value until SetStartTime runs again.
            /// </summary>
            public void Reset()
            {
                this.chatIri = "";
                this.startTime = 0;
                this.endTime = 0;
            }

            /// <summary>
            /// Leaves endTime as it was, which is why callers Reset first; it returns true in every
            /// case.
            /// </summary>
            public bool SetStartTime(string chatIri, long startTime)
            {
                this.chatIri = chatIri;
                this.startTime = startTime;
                return true;
            }

            /// <summary>
            /// Accepts a completion only for the same chat, after a start was set, and not earlier
            /// than that start. Example: start 1000 for chat A; SetEndTime(A, 1000) succeeds, while
            /// SetEndTime(B, 1200) or SetEndTime(A, 900) returns false and keeps endTime.
            /// </summary>
            public bool SetEndTime(string chatIri, long value)
            {
                if (this.chatIri == chatIri && this.startTime != 0 && value >= this.startTime)
                {
                    this.endTime = value;
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Switches the pane to theChat. An empty targetNoteIri fetches the chat's notes with
        /// GetChatNotes; otherwise GetChatNotesWithIri is called with that note Iri. clearReadCount
        /// picks whether every fetched note or only the chat's Note is reported read. A null chat
        /// still enables the view for the tab and leaves currentChat null before returning.
        /// </summary>
        public void SetChat(NORVATECPanelAddressBookController.ActiveTab tab, IChat theChat, bool bMuteChat, string targetNoteIri = "", bool clearReadCount = false)
        {
            currentChat = theChat;
            addressBookDetailAreaView.EnableChatViewUI(tab);

            Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat]");
            if (theChat == null)
            {
                Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat] Detect null, ignore this action.");
                return;
            }
            // From here the pane is reset: request tracking cleared, both menus hidden, input
            // shown with the hint and sending disabled, until the new notes arrive.
            lastSetChatTime = Time.time;
            notesRequestInfo.Reset();
            addressBookDetailAreaView.DisableRsrChatOptionsMenu();
            addressBookDetailAreaView.SetRsrChatMessageOptionActive(false);
            addressBookDetailAreaView.SetRsrChatMessageInputVisible(true, "");
            {
                editingChatMessage = "";
                addressBookDetailAreaView.SetRsrChatMessageEditBoxText(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_EnterMessage_Hint"));
                addressBookDetailAreaView.DisableRsrChatMessageEditBoxCursor();
                addressBookDetailAreaView.SetRsrChatMessageSendButtonInteractable(false);
            }

            // The request callbacks below call EnableChatViewUI again once the load settles.
            addressBookDetailAreaView.EnableLoadingScreen(NORVATECPanelAddressBookController.ActiveTab.Chat);

            // Emptying the list and re-registering the tail listener removes the previous chat's
            // items and any listener left from it.
            CleanRsrChatContentView();
            EnableRsrChatList();

            currentChat = theChat;
            currentChatIri = theChat.TargetIri;
            CommonComponent.EventBus.TriggerEvent<TelemetryReadChatMessageEvent>(new TelemetryReadChatMessageEvent());
            bMuted = bMuteChat;

            // A private chat is titled by the first member who is not the local user, using the
            // nickname when set and the name otherwise; the count of 1 adds no suffix. The input
            // is shown only while that person is a friend.
            if (theChat.Type == ChatType.Private_Chat)
            {
                for (var i = 0; i < theChat.Member.Data.Count; i++)
                {
                    if (theChat.Member.Data[i].Iri != VRMeetingAddressBookDataManager.instance.Me.Iri)
                    {
                        SetRsrChatContentViewTitle(theChat.Type, theChat.Member.Data[i].NickName == "" ? theChat.Member.Data[i].Name : theChat.Member.Data[i].NickName, 1);

                        var users = new List<IUserRelationship>();
                        users.Add(theChat.Member.Data[i]);
                        SetRsrChatContentViewTitleHeadIcon(users);
                        addressBookDetailAreaView.SetRsrChatMessageInputVisible(VRMeetingAddressBookDataManager.instance.IsUserMyFriend(theChat.Member.Data[i].PreferredUsername), theChat.Member.Data[i].Name);
                        break;
                    }
                }
            }
            else
            {
                // Other chats use the chat name and member total; group titles show the total as a
                // suffix.
                SetRsrChatContentViewTitle(theChat.Type, theChat.Name, theChat.Member.Total);
                SetRsrChatContentViewTitleHeadIcon(theChat.Member.Data);
            }

            // The start is recorded as the request is issued, so a completion reported at or after
            // it marks the load finished for OnScrollToTop.
            lastGetNoteRequestTime = System.DateTimeOffset.Now.ToUnixTimeMilliseconds();
            notesRequestInfo.SetStartTime(theChat.TargetIri, lastGetNoteRequestTime);

            if (targetNoteIri == "")
            {
                VRMeetingAddressBookDataManager.instance.GetChatNotes(theChat.TargetIri, OnGetNotesCompleted, OnGetNotesFailed);
            }
            else
            {
                VRMeetingAddressBookDataManager.instance.GetChatNotesWithIri(theChat.TargetIri, targetNoteIri, OnGetNotesWithIriCompleted, OnGetNotesFailed);
            }
            
            // This chat's cached notes and all day separators are reset, so the fetched notes
            // rebuild both.
            if (chatNotesDict.ContainsKey(currentChatIri))
            {
                chatNotesDict[currentChatIri].notes.Clear();
            }
            timeLineDict.Clear();

            if (chatNotesDict.ContainsKey(currentChatIri) && chatNotesDict[currentChatIri].notes.Count > 0)
            {
                Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat] Set chat cache to UI");
                AddOlderChatMessages(chatNotesDict[currentChatIri].notes, OnAddRsrMessageCOmpleted, false);
                addressBookDetailAreaView.EnableChatViewUI(tab);
                addressBookDetailAreaView.ScrollToLatestRsrChatMessage();
            }

            // The callbacks below capture theChat; each compares its TargetIri with currentChatIri
            // and ignores results once another chat has been opened.
            void OnAddRsrMessageCOmpleted()
            {
                Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnAddRsrMessageCOmpleted] OK!");
            }

            // The end time is recorded before the chat check, so even a discarded result ends the
            // tracked request.
            void OnGetNotesCompleted(long requestTime, List<INote> theNotesList)
            {
                Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesCompleted]");
                this.notesRequestInfo.SetEndTime(theChat.TargetIri, requestTime);

                if (theChat.TargetIri != this.currentChatIri)
                {
                    Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesCompleted] Not current chat, ignore this callback.");
                    return;
                }

                // A null list shows the empty-chat UI; an empty list renders nothing and only
                // scrolls and re-enables the view.
                if (theNotesList == null)
                {
                    Debug.LogError("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesCompleted] List is empty");
                    addressBookDetailAreaView.EnableEmptyChatUI("STRING_AddressBook_Chat_DetailEmpty_Title");
                    return;
                }

                // Non-empty results are cached, rendered as a full reload (append false), and
                // reported read only when the chat still counts unread notes.
                if (theNotesList.Count > 0)
                {
                    AddNotesToCache(currentChatIri, theNotesList);
                    AddOlderChatMessages(theNotesList, OnAddRsrMessageCOmpleted, false);

                    Debug.Log(String.Format("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesCompleted] UnReadCount:{0}", theChat.ReadStatus.UnreadCount));
                    if (theChat.ReadStatus.UnreadCount != 0)
                    {
                        // With clearReadCount each fetched note is reported read, one request per
                        // note; otherwise only the chat's Note is.
                        if (clearReadCount)
                        {
                            foreach (INote tempNote in theNotesList)
                            {
                                ReadNotes(theChat.TargetIri, tempNote);
                            }
                        }
                        else
                        {
                            ReadNotes(theChat.TargetIri, theChat.Note);
                        }
                    }
                }

                // The list jumps to the latest message after every non-null result.
                addressBookDetailAreaView.ScrollToLatestRsrChatMessage();
                addressBookDetailAreaView.EnableChatViewUI(tab);
            }

            // Same flow as OnGetNotesCompleted, but it reads only the chat's Note and does not
            // scroll, leaving the list where the reload placed it.
            void OnGetNotesWithIriCompleted(long requestTime, List<INote> theNotesList)
            {
                Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesWithIriCompleted]");
                this.notesRequestInfo.SetEndTime(theChat.TargetIri, requestTime);

                if (theChat.TargetIri != this.currentChatIri)
                {
                    Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesWithIriCompleted] Not current chat, ignore this callback.");
                    return;
                }

                if (theNotesList == null)
                {
                    Debug.LogError("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesWithIriCompleted] List is empty");
                    addressBookDetailAreaView.EnableEmptyChatUI("STRING_AddressBook_Chat_DetailEmpty_Title");
                    return;
                }

                if (theNotesList.Count > 0)
                {
                    AddNotesToCache(currentChatIri, theNotesList);
                    AddOlderChatMessages(theNotesList, OnAddRsrMessageCOmpleted, false);

                    Debug.Log(String.Format("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesWithIriCompleted] UnReadCount:{0}", theChat.ReadStatus.UnreadCount));
                    if (theChat.ReadStatus.UnreadCount != 0)
                    {
                        ReadNotes(theChat.TargetIri, theChat.Note);
                    }
                    
                }

                addressBookDetailAreaView.EnableChatViewUI(tab);
            }

            // A failed load also records its end time, so it does not block history requests; the
            // view is then re-enabled for the chat still shown.
            void OnGetNotesFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesFailed]");
                this.notesRequestInfo.SetEndTime(theChat.TargetIri, requestTime);

                if (theChat.TargetIri != this.currentChatIri)
                {
                    Debug.Log("[AddressBookDetailAreaRsrChatController][SetChat][OnGetNotesFailed] Not current chat, ignore this callback.");
                    return;
                }

                addressBookDetailAreaView.EnableChatViewUI(tab);
            }
        }

        /// <summary>
        /// Stopping before starting keeps a single listener registration even though SetChat calls
        /// this on every chat switch.
        /// </summary>
        public void EnableRsrChatList()
        {
            addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
            addressBookDetailAreaView.ShowRsrVerticalList(true);
            addressBookDetailAreaView.GetRsrRecycleScrollRect().StopListenRecyclingStateChange();
            OnScrollToTopCallback = OnScrollToTop;
            addressBookDetailAreaView.GetRsrRecycleScrollRect().StartListenRecyclingStateChange(OnScrollToTopCallback);
        }

        /// <summary>
        /// Only the RECYCLE_TAIL state loads older notes; other states are ignored, as are all
        /// states while no chat is set.
        /// </summary>
        private void OnScrollToTop(RecyclingState state)
        {
            if (currentChat == null)
            {
                return;
            }

            Debug.Log(string.Format("[AddressBookDetailAreaRsrChatController][OnScrollToTop] state = {0}", state));

            switch (state)
            {
                case RecyclingState.RECYCLE_TAIL:

                    // Allowed when the tracked request belongs to another chat or has finished.
                    // Example: start 1000 with endTime 0 means still in flight, so the scroll is
                    // ignored; after SetEndTime(chat, 1000) endTime >= startTime and a new page is
                    // requested.
                    if (notesRequestInfo.chatIri != currentChat.TargetIri
                        || (notesRequestInfo.chatIri == currentChat.TargetIri && notesRequestInfo.startTime != 0 && notesRequestInfo.endTime >= notesRequestInfo.startTime))
                    {
                        GetNotesBeforeLatestNote();
                    }
                    else
                    {
                        Debug.Log("[AddressBookDetailAreaRsrChatController][OnScrollToTop] Ignore this action, previous request haven't complete.");
                    }
                    break;
            }
        }

        /// <summary>
        /// Hides the list before emptying it; EnableRsrChatList shows it again.
        /// </summary>
        public void CleanRsrChatContentView()
        {
            addressBookDetailAreaView.ShowRsrVerticalList(false);
            addressBookDetailAreaView.CleanRsrListContentView();
        }

        /// <summary>
        /// Requests a page of notes before the last entry of this chat's cache, which in the
        /// newest-first cache is the oldest note, or with an empty Iri when nothing is cached.
        /// </summary>
        private void GetNotesBeforeLatestNote()
        {
            if (currentChat == null && isRetrievingNotes)
            {
                return;
            }
            
            string targetNote = GetCurrentLatestNoteIri(currentChat.TargetIri);

            Debug.Log("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote] targetNote:" + targetNote);

            Debug.Log("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote] StopListenRecyclingStateChange ++ STOP");
            // Tail events are muted while this request runs, so further scrolling cannot start
            // another; both callbacks below restart listening.
            addressBookDetailAreaView.GetRsrRecycleScrollRect().StopListenRecyclingStateChange();

            isRetrievingNotes = true;
            startGetNotesTime = Time.realtimeSinceStartup;
            long getNotesRequestTime = System.DateTimeOffset.Now.ToUnixTimeMilliseconds();
            // The chat is captured so the page is cached under the chat that asked, even if
            // another chat is shown when it returns.
            string requestChatIri = currentChat.TargetIri;
            VRMeetingAddressBookDataManager.instance.GetNotesBeforeNote(currentChat.TargetIri, targetNote, 0, retrieveHistoryNoteNumberPerPage, getNotesRequestTime,
                                                                        
                                                                        //On Get Notes Completed
                                                                        delegate(FriendGraphSession session, long requestTime, INotes response)
                                                                        {
                                                                            Debug.Log("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote][OnGetNotesCompleted]");

                                                                            Debug.Log("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote][OnGetNotesCompleted]  StartListenRecyclingStateChange -- START");
                                                                            // Listening, the retrieval flag and tracking are
                                                                            // restored before any check, so a mismatched or
                                                                            // empty reply does not leave history loading
                                                                            // blocked.
                                                                            addressBookDetailAreaView.GetRsrRecycleScrollRect().StartListenRecyclingStateChange(OnScrollToTopCallback);
                                                                            isRetrievingNotes = false;
                                                                            notesRequestInfo.SetEndTime(currentChat.TargetIri, requestTime);

                                                                            // A completion whose time differs from this
                                                                            // request's time is discarded.
                                                                            if (getNotesRequestTime != requestTime)
                                                                            {
                                                                                Debug.LogError("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote][OnGetNotesCompleted] Request Time mismatch.");
                                                                                return;
                                                                            }

                                                                            // A null response or null data ends the callback; an
                                                                            // empty page adds nothing.
                                                                            if (response == null)
                                                                            {
                                                                                Debug.LogError("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote][OnGetNotesCompleted] Null response.");
                                                                                return;
                                                                            }

                                                                            if (response.Data == null)
                                                                            {
                                                                                Debug.LogError("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote][OnGetNotesCompleted] No chat data.");
                                                                                return;
                                                                            }

                                                                            if (response.Data.Count > 0)
                                                                            {
                                                                                Debug.Log(string.Format("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote][OnGetNotesCompleted] response count:{0}", response.Data.Count));

                                                                                // The whole cached list, not just this page, goes to
                                                                                // AddOlderChatMessages in tail-append mode, and only
                                                                                // when the requesting chat is still on screen.
                                                                                AddNotesToCache(requestChatIri, response.Data);
                                                                                if (requestChatIri == currentChatIri)
                                                                                {
                                                                                    AddOlderChatMessages(chatNotesDict[currentChatIri].notes, OnAddRsrMessageCOmpleted, true);
                                                                                }
                                                                            }
                                                                        },

                                                                        //On Get Notes Failed
                                                                        delegate(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
                                                                        {
                                                                            Debug.LogError("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote][OnGetNotesFailed]");
                                                                            Debug.LogError("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote][OnGetNotesCompleted]  StartListenRecyclingStateChange -- START");
                                                                            addressBookDetailAreaView.GetRsrRecycleScrollRect().StartListenRecyclingStateChange(OnScrollToTopCallback);
                                                                            isRetrievingNotes = false;
                                                                            notesRequestInfo.SetEndTime(currentChat.TargetIri, requestTime);
                                                                        }
            );

            // Tracking restarts for this request with the same time passed to the data manager, so
            // a matching completion counts as finished.
            notesRequestInfo.Reset();
            notesRequestInfo.SetStartTime(currentChat.TargetIri, getNotesRequestTime);
            void OnAddRsrMessageCOmpleted()
            {
                Debug.Log(string.Format("[AddressBookDetailAreaRsrChatController][GetNotesBeforeLatestNote] PPPPP GetNotesTime={0}sec", Time.realtimeSinceStartup - startGetNotesTime));
            }
        }

        /// <summary>
        /// Bulk form of AddNoteToCache; each note is placed by its CreateTime and duplicates are
        /// dropped.
        /// </summary>
        private void AddNotesToCache(string chatIri, List<INote> theNotes)
        {
            if (!chatNotesDict.ContainsKey(chatIri))
            {
                chatNotesDict.Add(chatIri, new ChatNotes());
            }

            for (int i = 0; i < theNotes.Count; i++)
            {
                chatNotesDict[chatIri].AddNewNote(theNotes[i]);
            }
        }

        /// <summary>
        /// Linear search of the item controllers by note Iri; returns the match or null.
        /// </summary>
        private AddressBookChatMessageItemController IsNoteCreatedMessageItem(INote theNote)
        {
            for (int i = 0; i < messagesItemList.Count; i++)
            {
                if (messagesItemList[i].Iri == theNote.Iri)
                {
                    return messagesItemList[i];
                }
            }

            return null;
        }

        /// <summary>
        /// True when any item has a null or empty Iri; false for an empty list.
        /// </summary>
        private bool IsAnyMessageNotVerify()
        {
            foreach (var message in messagesItemList)
            {
                if (string.IsNullOrEmpty(message.Iri))
                {
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Returns the Iri of the last cached note, the oldest in newest-first order; empty when
        /// the chat has no entry or no notes.
        /// </summary>
        private string GetCurrentLatestNoteIri(string chatIri)
        {
            string targetNote = "";
            if (chatNotesDict.ContainsKey(chatIri))
            {
                if (chatNotesDict[chatIri].notes.Count > 0)
                {
                    targetNote = chatNotesDict[chatIri].notes[chatNotesDict[chatIri].notes.Count - 1].Iri;
                }
            }

            return targetNote;
        }

        /// <summary>
        /// A note counts as a system message when both its sender and receiver are the chat itself;
        /// with no chat set the answer is false.
        /// </summary>
        private bool IsSystemMessage(INote note)
        {
            if (currentChat == null)
            {
                return false;
            }

            return note.Sender.Iri == currentChat.TargetIri && note.Receiver.Iri == currentChat.TargetIri;
        }

        /// <summary>
        /// Builds the list for the recycling view from a copy of sourceData with a day separator
        /// after each run of same-day notes, then loads it. sourceData must not be empty, because
        /// its first note seeds the current day.
        /// </summary>
        private void AddOlderChatMessages(List<INote> sourceData, System.Action completedCallback, bool append = false)
        {
            DateTime tempDateTime = DateTimeOffset.FromUnixTimeMilliseconds(sourceData[0].CreateTime).UtcDateTime.ToLocalTime();
            DateTime noteDateTime = new DateTime();

            if (addressBookDetailAreaView.IsRsrRecycleScrollRect())
            {
                startAddChatMsgTime = Time.realtimeSinceStartup;
                AddressBookRsrRecycleListDatasetHelper rsrRecycleListDataset = addressBookDetailAreaView.GetRsrRecycleDatasetHelper();
                RecyclableScrollRect rsrRecycleListView = addressBookDetailAreaView.GetRsrRecycleScrollRect();

                // The copy grows as separators are inserted; insertCount shifts each later insert
                // past the ones already added to it.
                var notesListWithTimeLine = new List<INote>(sourceData);
                int insertCount = 0;

                for (int i = 0; i < sourceData.Count; i++)
                {
                    noteDateTime = DateTimeOffset.FromUnixTimeMilliseconds(sourceData[i].CreateTime).UtcDateTime.ToLocalTime();

                    // Example: days [D3, D3, D2] break at i = 2, inserting the D3 separator at 2 +
                    // 0, which gives [n0, n1, D3, n2].
                    if (tempDateTime.Date != noteDateTime.Date)
                    {
                        var newNoteTimeText = tempDateTime.ToString(TIMELINE_FORMAT);

                        // A day whose key is already in timeLineDict gets no new separator.
                        if (!IsAddedTimeLine(newNoteTimeText))
                        {
                            var newNote = AddChatTimeLine(newNoteTimeText, false);
                            notesListWithTimeLine.Insert(i + insertCount, newNote);
                            insertCount++;
                        }

                        // The day moves on only after the previous day's separator has been
                        // handled.
                        tempDateTime = noteDateTime;
                    }
                }

                // A list whose length differs from the page size also gets a separator for its
                // last note's day, placed at the end; with exactly 50 notes that day's separator
                // is left out.
                if (sourceData.Count != retrieveHistoryNoteNumberPerPage)
                {
                    tempDateTime = DateTimeOffset.FromUnixTimeMilliseconds(sourceData[sourceData.Count - 1].CreateTime).UtcDateTime.ToLocalTime();
                    var noteTimeText = tempDateTime.ToString(TIMELINE_FORMAT);
                    if (!IsAddedTimeLine(noteTimeText))
                    {
                        var newNote = AddChatTimeLine(noteTimeText, false);
                        notesListWithTimeLine.Insert(notesListWithTimeLine.Count, newNote);
                    }
                }

                Debug.Log(string.Format("[AddressBookDetailAreaRsrChatController][AddOlderChatMessages] PPPPP AddChatTimeLine AddChatMsgTime={0} sec", Time.realtimeSinceStartup - startAddChatMsgTime));

                // The dataset is replaced with the new list and its selection callback set before
                // the view refreshes.
                rsrRecycleListDataset.UpdateList(currentChat, notesListWithTimeLine);
                rsrRecycleListDataset.selectedCallback = OnChatHistoryItemSelected;
                startRefreshToRsrTime = Time.realtimeSinceStartup;
                // An initialized list appends at the tail for history pages or reloads completely
                // when a chat opens; a list not yet initialized is initialized with the dataset.
                if (rsrRecycleListView.IsInitialized)
                {
                    if (append)
                    {
                        addressBookDetailAreaView.RefreshRsrChatData(AppendMode.TAIL, completedCallback);
                    }
                    else
                    {
                        rsrRecycleListView.ReloadData(rsrRecycleListDataset, completedCallback, 5);
                    }
                }
                else
                {
                    rsrRecycleListView.Initialize(rsrRecycleListDataset, completedCallback, 5);
                }

                Debug.Log(string.Format("[AddressBookDetailAreaRsrChatController][AddOlderChatMessages] PPPPP RefreshRsrChatData RefreshToRsrTime={0} sec", Time.realtimeSinceStartup - startRefreshToRsrTime));
            }
            else
            {
                Debug.LogError("IsRsrRecycleScrollRect() == false");
            }
        }

        /// <summary>
        /// Selecting a history item only logs its content.
        /// </summary>
        private void OnChatHistoryItemSelected(INote note)
        {
            Debug.Log("[AddressBookDetailAreaRsrChatController][OnExampleListItemSelected] Select note= " + note.Content);
        }

        /// <summary>
        /// Group titles get the member count in parentheses when it is at least 1: "Team" with 4
        /// becomes "Team(4)", with 0 it stays "Team". Other chat types keep the title unchanged.
        /// </summary>
        public void SetRsrChatContentViewTitle(string chatType, string title, int groupNumber)
        {
            string setTitle = title;
            if (chatType == ChatType.Group_Chat)
            {
                setTitle = (groupNumber >= 1) ? string.Format("{0}({1})", title, groupNumber.ToString()) : title;
            }
            addressBookDetailAreaView.SetRsrChatContentViewTitle(setTitle);
        }

        public void SetRsrChatContentViewTitleHeadIcon(List<IUserRelationship> users)
        {
            addressBookDetailAreaView.SetRsrChatContentViewTitleHeadIcon(users);
        }

        public void OnChatMessageEmojiMenuPress()
        {
            addressBookDetailAreaView.ToggleRsrChatEmojiMenuActive();
        }

        /// <summary>
        /// Unknown codes do nothing. With an empty draft the box still shows the hint, so it is
        /// cleared first; otherwise the CHAR path would append the emoji to the hint text. The
        /// emoji then goes in as a CHAR key, the emoji menu is toggled and the keyboard opened.
        /// </summary>
        public void OnSendChatEmojiPress (string emojiCode)
        {
            Debug.Log("[AddressBookDetailAreaRsrChatController][OnSendChatEmojiPress] emojiCode=" + emojiCode);
            if (GetEmojiText(emojiCode) != null)
            {
                if (editingChatMessage.Equals(""))
                {
                    addressBookDetailAreaView.SetRsrChatMessageEditBoxText("");
                    addressBookDetailAreaView.DisableRsrChatMessageEditBoxCursor();
                }

                OnKeyPress(MultiLanguageKeyboardBaseController.KeyType.CHAR, GetEmojiText(emojiCode));
                addressBookDetailAreaView.ToggleRsrChatEmojiMenuActive();
                OnChatMessageEditBoxClick();
            }
        }

        /// <summary>
        /// Maps several aliases (text smileys, short names, code-point labels) to one emoji
        /// character each; any other code returns null.
        /// </summary>
        private string GetEmojiText (string emojiCode)
        {
            string emojiText;
            switch (emojiCode)
            {
                case ":‑)":
                case ":)":
                case ":grinning:":
                case "U+1F60A":
                    emojiText = "😊";
                    break;
                case ":‑D":
                case ":D":
                case ":smile:":
                case "U+1F604":
                    emojiText = "😄";
                    break;
                case ":‑o":
                case ":o":
                case "U+1F632":
                    emojiText = "😲";
                    break;
                case ":-1:":
                case "U+1F44E":
                    emojiText = "👎";
                    break;
                case "<3":
                case ":heart:":
                case "U+2764":
                    emojiText = "❤";
                    break;
                case ":confused:":
                case "U+1F615":
                    emojiText = "😕";
                    break;
                case ":sunglasses:":
                case "U+1F60E":
                    emojiText = "😎";
                    break;
                case ":cry:":
                case ":sob:":
                case "U+1F600":
                    emojiText = "😀";
                    break;
                case ":clap:":
                case "U+1F44F":
                    emojiText = "👏";
                    break;
                case ":+1:":
                case "U+1F44D":
                    emojiText = "👍";
                    break;
                default:
                    emojiText = null;
                    break;
            }
            return emojiText;
        }

        /// <summary>
        /// Looks for the substrings "U0001F" or "U00002764" in the text, not for emoji characters
        /// themselves.
        /// </summary>
        private bool IsEmojiText(string text)
        {
            if (text.Contains("U0001F") || text.Contains("U00002764"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends editingChatMessage, not the edit box text, as a new note stamped with the current
        /// Unix milliseconds; this method does not add the note to the list.
        /// </summary>
        public void OnSendChatMessagePress()
        {
            if (currentChat == null)
            {
                Debug.LogError("[AddressBookDetailAreaRsrChatController][OnSendChatMessagePress]Chat is null.");
                return;
            }

            if (string.IsNullOrEmpty(editingChatMessage))
            {
                Debug.LogWarning("[AddressBookDetailAreaRsrChatController][OnSendChatMessagePress] No message.");
                return;
            }

            CommonComponent.EventBus.TriggerEvent<TelemetrySentChatMessageEvent>(new TelemetrySentChatMessageEvent());
            DateTimeOffset now = System.DateTimeOffset.Now;
            long nowLong = now.ToUnixTimeMilliseconds();

            string tempChatIri = currentChatIri;
            VRMeetingAddressBookDataManager.instance.CreateNote(currentChat.TargetIri, editingChatMessage, nowLong, OnCreateNoteCompleted, OnCreateNoteFailed);

            // On success the keyboard opens again for the next message; the chat-change check only
            // logs.
            void OnCreateNoteCompleted(FriendGraphSession session, long requestTime)
            {
                Debug.Log("[AddressBookDetailAreaRsrChatController][OnSendChatMessagePress][OnCreateNoteCompleted]");

                OnChatMessageEditBoxClick();

                if (tempChatIri != currentChat.TargetIri)
                {
                    Debug.LogError("[AddressBookDetailAreaRsrChatController][OnSendChatMessagePress][OnCreateNoteCompleted] User has changed chat.");
                    return;
                }
            }

            void OnCreateNoteFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError("[AddressBookDetailAreaRsrChatController][OnSendChatMessagePress][OnCreateNoteFailed]");
            }

            // The draft is cleared and sending disabled right after the request is issued, without
            // waiting for its result.
            editingChatMessage = "";
            this.addressBookDetailAreaView.SetRsrChatMessageSendButtonInteractable(false);
        }

        /// <summary>
        /// Toggles the send loop: one press starts the coroutine, the next stops it; the stored
        /// enumerator is what StopCoroutine needs to end this run.
        /// </summary>
        public void OnAutoTestSendChatMessagePress()
        {
            if (autoTestSendChatMessageCoroutine == null)
            {
                Debug.Log("[AddressBookDetailAreaRsrChatController][OnAutoTestSendChatMessagePress][StartCoroutine]");
                autoTestSendChatMessageCoroutine = AutoTestSendChatMessageCoroutine();
                StartCoroutine(autoTestSendChatMessageCoroutine);
            }
            else
            {
                Debug.Log("[AddressBookDetailAreaRsrChatController][OnAutoTestSendChatMessagePress][StopCoroutine]");
                StopCoroutine(autoTestSendChatMessageCoroutine);
                autoTestSendChatMessageCoroutine = null;
            }
        }

        private System.Collections.IEnumerator autoTestSendChatMessageCoroutine = null;

        /// <summary>
        /// Sends "S_0" up to "S_999" to the current chat, one per second; a null chat ends the loop
        /// at the next tick.
        /// </summary>
        public System.Collections.IEnumerator AutoTestSendChatMessageCoroutine()
        {
            int countMax = 1000;
            for (int i = 0; i < countMax; i++)
            {
                yield return new WaitForSeconds(1);

                if (currentChat == null)
                {
                    Debug.LogError("[AddressBookDetailAreaRsrChatController][OnAutoTestSendChatMessagePress]Chat is null.");
                    yield break;
                }

                CommonComponent.EventBus.TriggerEvent<TelemetrySentChatMessageEvent>(new TelemetrySentChatMessageEvent());
                DateTimeOffset now = System.DateTimeOffset.Now;
                long nowLong = now.ToUnixTimeMilliseconds();

                string tempChatIri = currentChatIri;
                VRMeetingAddressBookDataManager.instance.CreateNote(currentChat.TargetIri, "S_" + i.ToString(), nowLong, OnCreateNoteCompleted, OnCreateNoteFailed);

                // Each note's callbacks stop the whole loop when the chat has changed or the send
                // fails.
                void OnCreateNoteCompleted(FriendGraphSession session, long requestTime)
                {
                    Debug.Log("[AddressBookDetailAreaRsrChatController][OnAutoTestSendChatMessagePress][OnCreateNoteCompleted]");
                    if (tempChatIri != currentChat.TargetIri)
                    {
                        Debug.LogError("[AddressBookDetailAreaRsrChatController][OnAutoTestSendChatMessagePress][OnCreateNoteCompleted] User has changed chat.");
                        StopCoroutine(autoTestSendChatMessageCoroutine);
                        autoTestSendChatMessageCoroutine = null;
                    }
                }

                void OnCreateNoteFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
                {
                    Debug.LogError("[AddressBookDetailAreaRsrChatController][OnAutoTestSendChatMessagePress][OnCreateNoteFailed]");
                    StopCoroutine(autoTestSendChatMessageCoroutine);
                    autoTestSendChatMessageCoroutine = null;
                }

                Debug.Log(String.Format("[AddressBookDetailAreaRsrChatController][OnAutoTestSendChatMessagePress][CreateNote]   i={0}", i));
            }
        }

        /// <summary>
        /// Pushes one note to the dataset, refreshes in HEAD mode, then scrolls to index 0 once the
        /// refresh completes.
        /// </summary>
        private void AddNewMessage(INote note)
        {
            addressBookDetailAreaView.GetRsrRecycleDatasetHelper().UpdateList(this.currentChat, note);
            addressBookDetailAreaView.RefreshRsrChatData(AppendMode.HEAD, () => { StartCoroutine(ScrollToItem(0)); });
        }

        /// <summary>
        /// Waiting for the end of the frame lets the scroll run after this frame's refresh of the
        /// list.
        /// </summary>
        private System.Collections.IEnumerator ScrollToItem(int index)
        {
            yield return new WaitForEndOfFrame();
            addressBookDetailAreaView.GetRsrRecycleScrollRect().ScrollToData(index);
        }

        /// <summary>
        /// True when a separator with this date key already exists for the chat on screen.
        /// </summary>
        private bool IsAddedTimeLine(string timeText)
        {
            if (!this.timeLineDict.ContainsKey(timeText))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates a separator note from the date text, the current time, the local user and the
        /// "DateLine" tag, and records its key. Dictionary.Add throws on a repeated key, so both
        /// callers check the key first.
        /// </summary>
        private INote AddChatTimeLine(string timeText, bool bUpdate)
        {
            DateTimeOffset now = System.DateTimeOffset.Now;
            long nowLong = now.ToUnixTimeMilliseconds();

            INote noteOj = new Note(timeText, nowLong, null, VRMeetingAddressBookDataManager.instance.Me, "DateLine");
            this.timeLineDict.Add(timeText, timeText);

            // Live notes push the separator to the dataset at once; history rendering instead
            // places the returned note in its own list.
            if (bUpdate)
            {
                addressBookDetailAreaView.GetRsrRecycleDatasetHelper().UpdateList(this.currentChat, noteOj);
            }

            return noteOj;
        }

        /// <summary>
        /// Applies refreshed data only for the chat on screen; a null argument or no current chat
        /// does nothing. Private titles here use Name rather than the nickname SetChat prefers, and
        /// bMute goes to the view while bMuted keeps its value.
        /// </summary>
        public void UpdateChat (IChat theChat, bool bMute)
        {
            if (theChat == null || currentChat == null)
            {
                return;
            }

            if (theChat.TargetIri == currentChat.TargetIri)
            {
                currentChat = theChat;

                if (theChat.Type == ChatType.Private_Chat)
                {
                    for (var i = 0; i < theChat.Member.Data.Count; i++)
                    {
                        if (theChat.Member.Data[i].Iri != VRMeetingAddressBookDataManager.instance.Me.Iri)
                        {
                            SetRsrChatContentViewTitle(theChat.Type, theChat.Member.Data[i].Name, 1);

                            var users = new List<IUserRelationship>();
                            users.Add(theChat.Member.Data[i]);
                            SetRsrChatContentViewTitleHeadIcon(users);
                            addressBookDetailAreaView.RsrChatMute = bMute;
                            break;
                        }
                    }
                }
                else
                {
                    SetRsrChatContentViewTitle(theChat.Type, theChat.Name, theChat.Member.Total);
                    SetRsrChatContentViewTitleHeadIcon(theChat.Member.Data);
                    addressBookDetailAreaView.RsrChatMute = bMute;
                }
            }
        }

        /// <summary>
        /// Closes the message-option popup, then toggles the options menu: an open menu is closed,
        /// otherwise it opens for the chat type with the stored mute state.
        /// </summary>
        public void OnOptionsButtonPress()
        {
            if (currentChat == null)
            {
                Debug.LogError("[AddressBookDetailAreaRsrChatController][OnOptionsButtonPress] Unexpect case.");
                return;
            }
            addressBookDetailAreaView.SetRsrChatMessageOptionActive(false);

            if (addressBookDetailAreaView.IsRsrChatOptionsMenuVisible())
            {
                addressBookDetailAreaView.DisableRsrChatOptionsMenu();
                return;
            }

            addressBookDetailAreaView.RsrChatMute = bMuted;
            addressBookDetailAreaView.EnableRsrChatOptionsMenu(currentChat.Type);

            // Private chats show the unfriend option only while the other person is still a
            // friend.
            if (currentChat.Type == ChatType.Private_Chat)
            {
                var chatTargetUserRelationship = currentChat.Member.Data.Find(x => x.Iri != VRMeetingAddressBookDataManager.instance.Me.Iri);

                if (chatTargetUserRelationship != null)
                {
                    var isFriend = VRMeetingAddressBookDataManager.instance.IsUserMyFriend(chatTargetUserRelationship.PreferredUsername);
                    this.addressBookDetailAreaView.SetRsrPeopleUnfriendOptionVisible(isFriend);
                }
            }
        }

        /// <summary>
        /// Profile presses switch the right view back to normal width before calling out, leaving
        /// the chat layout.
        /// </summary>
        public void OnPeopleProfilePress()
        {
            addressBookDetailAreaView.DisableRsrChatOptionsMenu();

            Debug.Log("[AddressBookDetailAreaRsrChatController][OnPeopleProfilePress]");
            addressBookDetailAreaView.changeRightViewLayoutWidthForNormal();

            if (pressProfileCallback != null)
            {
                pressProfileCallback(this.currentChat);
            }
        }

        public void OnPeopleMuteOrUnmutePress()
        {
            addressBookDetailAreaView.DisableRsrChatOptionsMenu();

            Debug.Log("[AddressBookDetailAreaRsrChatController][OnPeopleMuteOrUnmutePress]");

            if (this.pressMuteOrUnmuteCallback != null)
            {
                pressMuteOrUnmuteCallback(this.currentChat);
            }
        }

        public void OnDeleteChatPress()
        {
            addressBookDetailAreaView.DisableRsrChatOptionsMenu();

            if (this.pressDeleteCallback != null)
            {
                pressDeleteCallback(this.currentChat);
            }
        }

        /// <summary>
        /// Copies name, preferred username, Iri and create time into a new UserRelationship; other
        /// fields keep their defaults.
        /// </summary>
        private UserRelationship GenerateUserRelationship(IUserRelationship theUser)
        {
            UserRelationship userRelationship = new UserRelationship();
            userRelationship.Name = theUser.Name;
            userRelationship.PreferredUsername = theUser.PreferredUsername;
            userRelationship.Iri = theUser.Iri;
            userRelationship.CreateTime = theUser.CreateTime;

            return userRelationship;
        }

        public void OnGroupProfilePress()
        {
            addressBookDetailAreaView.DisableRsrChatOptionsMenu();
            addressBookDetailAreaView.changeRightViewLayoutWidthForNormal();
            if (this.pressGroupProfileCallback != null)
            {
                this.pressGroupProfileCallback(this.currentChat);
            }
        }

        public void OnGroupMuteOrUnmutePress()
        {
            addressBookDetailAreaView.DisableRsrChatOptionsMenu();

            if (this.pressGroupMuteOrUnmuteCallback != null)
            {
                this.pressGroupMuteOrUnmuteCallback(this.currentChat);
            }
        }

        public void OnGroupEditGroupNamePress()
        {
            addressBookDetailAreaView.DisableRsrChatOptionsMenu();

            if (this.pressEditGroupNameCallback != null)
            {
                this.pressEditGroupNameCallback(this.currentChat);
            }
        }

        public void OnGroupEditGroupMembersPress()
        {
            addressBookDetailAreaView.DisableRsrChatOptionsMenu();

            if (this.pressEditGroupMembersCallback != null)
            {
                this.pressEditGroupMembersCallback(this.currentChat);
            }
        }

        /// <summary>
        /// Visibility is read before the options menu closes so the popup toggles; the send-mode
        /// marks are refreshed on every press.
        /// </summary>
        public void OnChatMessageOptionPress()
        {
            bool optionWasActive = addressBookDetailAreaView.IsRsrChatMessageOptionVisible();
            addressBookDetailAreaView.DisableRsrChatOptionsMenu();

            addressBookDetailAreaView.SetRsrChatMessageOptionActive(!optionWasActive);
            addressBookDetailAreaView.UpdateRsrChatMessageOptionsStatus(this.isMessageSendByEnter);
        }

        /// <summary>
        /// Saves click-to-send and closes the popup; the Enter variant below saves the opposite.
        /// </summary>
        public void OnChatMessageClickSendOptionPress()
        {
            Debug.Log("[AddressBookDetailAreaRsrChatController][OnChatMessageClickSendOptionPress]");
            this.isMessageSendByEnter = false;
            NORVATECSettingsUtils.SaveChatMessageSendByEnter(this.isMessageSendByEnter, true);
            addressBookDetailAreaView.SetRsrChatMessageOptionActive(false);
        }

        public void OnChatMessageEnterSendOptionPress()
        {
            Debug.Log("[AddressBookDetailAreaRsrChatController][OnChatMessageEnterSendOptionPress]");
            this.isMessageSendByEnter = true;
            NORVATECSettingsUtils.SaveChatMessageSendByEnter(this.isMessageSendByEnter, true);
            addressBookDetailAreaView.SetRsrChatMessageOptionActive(false);
        }

        public void OnGroupLeaveGroupPress()
        {
            addressBookDetailAreaView.DisableRsrChatOptionsMenu();

            if (this.pressLeaveGroupCallback != null)
            {
                this.pressLeaveGroupCallback(this.currentChat);
            }
        }

        /// <summary>
        /// Replaces currentChat without a null or target check, then gives each User item whose
        /// Member is missing or differs from its sender the matching member of the new chat; items
        /// whose sender is not a member keep their state.
        /// </summary>
        public void UpdateChatData(IChat theChat)
        {
            currentChat = theChat;

            foreach (var item in this.messagesItemList)
            {
                if (item.ItemType == AddressBookChatMessageItemType.User)
                {
                    if (item.Member == null || item.Member.Iri != item.SenderIri)
                    {
                        IUserRelationship user = currentChat.Member.Data.Find(x => x.Iri == item.SenderIri);
                        if (user != null)
                        {
                            item.SetUser(user);
                        }
                    }
                }
            }
        }

        public void OnTalkButtonPress()
        {
            Debug.Log("[AddressBookDetailAreaRsrChatController][OnTalkButtonPress]   userId=" + this.friendUserId);
            // A nonzero flag skips the confirmation; an absent key reads as 0 in PlayerPrefs, so
            // the dialog shows until the flag is set.
            if (PlayerPrefs.GetInt("Toggle_AddressBook2_Chat_Dialog_Prompt") != 0)
            {
                Debug.Log("[AddressBookDetailAreaRsrChatController][OnTalkButtonPress]   PrivateTalkMenuEvent triggered!");
                // PrivateTalkMenuEvent is raised only when friendUserId is set, while the
                // session-complete notification is raised in every case; the confirm button below
                // repeats the same two steps.
                if (friendUserId != null)
                {
                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.PrivateTalkMenuEvent(this.friendUserId, true));
                }
                CommonComponent.EventBus.TriggerEvent(new TalratixCreateSessionCompleteNotificationEvent("PrivateTalk", false));
            }
            else
            {
                addressBookDialogManager.OpenPrivateTalkConfirmOrcancelDialog(
                    "STRING_AddressBook2_Chat_Start_PrivateTalk_Dialog_Title", "",
                    "STRING_AddressBook2_Chat_Dialog_Prompt", "",
                    "STRING_AddressBook_Tour_Start_Btn", "", 
                    "STRING_AddressBook_Chat_Dialog_Group_Already_Exists_Cancel_Btn", "",
                    () => 
                    {
                        Debug.Log("[AddressBookGroupListController][OnMessageBtnPress][OnCreateChatConfirm]");
                        if (friendUserId != null)
                        {
                            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.PrivateTalkMenuEvent(this.friendUserId, true));
                        }
                        CommonComponent.EventBus.TriggerEvent(new TalratixCreateSessionCompleteNotificationEvent("PrivateTalk", false));
                    }, 
                    () => 
                    {
                        Debug.Log("[AddressBookGroupListController][OnMessageBtnPress][OnCreateChatCancel]");
                    });
            }
        }
        
        /// <summary>
        /// Opens the keyboard and shows the cursor; also reused after a send and after an emoji.
        /// </summary>
        public void OnChatMessageEditBoxClick()
        {
            Debug.Log("[AddressBookDetailAreaRsrChatController][OnChatMessageEditBoxClick]");
            OpenKeyboard();
            addressBookDetailAreaView.EnableRsrChatMessageEditBoxCursor();
        }
        
        private void OpenKeyboard()
        {
            Debug.Log("[AddressBookDetailAreaRsrChatController][OpenKeyboard][Enter]");
            Transform hmdTransform = CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform;
            // Places the keyboard 0.65 units in front of the head and 0.55 below it, with its
            // pitch 50 degrees past the head's.
            Vector3 position = hmdTransform.position + hmdTransform.forward * 0.65f + new Vector3(0.0f, -0.55f, 0.0f);
            Vector3 rotation = new Vector3(hmdTransform.rotation.eulerAngles.x + 50.0f, hmdTransform.rotation.eulerAngles.y, hmdTransform.rotation.z);
            // The edit box is set to the draft first, which replaces the hint.
            addressBookDetailAreaView.SetRsrChatMessageEditBoxText(editingChatMessage);
            addressBookDetailAreaView.EnableRsrChatMessageEditBoxCursor();

            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);

            // The keyboard is keyed by this object's instance ID, which every close call reuses.
            // Non-VR mode sends key events to OnViewerCanvasEnterKeyPressed; VR mode sends them to
            // OnEnterKeyPressed and also mirrors whole-string changes through
            // OnKeyboardInputChange.
            if (CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.CreateOrReOpenKeyboard(
                    this.gameObject.GetInstanceID(),
                    position,
                    Vector3.one * 0.0005f,
                    rotation,
                    CurrentKeyboardPlace.Room,
                    false,
                    OnKeyboardCloseBtnClicked,
                    OnViewerCanvasEnterKeyPressed);

                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyboardLanguage(KeyboardLanguageType.VIEWER_CANVAS);
            }
            else
            { 
                CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.CreateOrReOpenKeyboard(
                    this.gameObject.GetInstanceID(), 
                    position,
                    Vector3.one * 0.0005f, 
                    rotation, 
                    CurrentKeyboardPlace.Room, 
                    false, 
                    OnKeyboardCloseBtnClicked, 
                    OnEnterKeyPressed,
                    OnInputDirty);

                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetInputStringChangedCallback(OnKeyboardInputChange);
            }
            

            // Seeding the keyboard with the draft lets editing continue where it stopped.
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(editingChatMessage);
            Debug.Log("[AddressBookDetailAreaRsrChatController][OpenKeyboard][Leave]");
        }

        /// <summary>
        /// Closes this object's keyboard and hides the cursor.
        /// </summary>
        private void CloseKeyboard()
        {
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(this.gameObject.GetInstanceID());
            addressBookDetailAreaView.DisableRsrChatMessageEditBoxCursor();
        }

        /// <summary>
        /// Restores the hint when the draft is empty, so an empty box shows the hint again.
        /// </summary>
        private void OnKeyboardCloseBtnClicked()
        {
            Debug.Log("[AddressBookDetailAreaRsrChatController][OnKeyboardCloseBtnClicked][Enter]");
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(this.gameObject.GetInstanceID());

            if (editingChatMessage.Equals(""))
            {
                addressBookDetailAreaView.SetRsrChatMessageEditBoxText(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_EnterMessage_Hint"));
            }
            addressBookDetailAreaView.DisableRsrChatMessageEditBoxCursor();
            Debug.Log("[AddressBookDetailAreaRsrChatController][OnKeyboardCloseBtnClicked][Leave]");
        }

        /// <summary>
        /// OUTPUT closes the keyboard without sending; every other key type goes to the shared
        /// editing logic.
        /// </summary>
        private void OnEnterKeyPressed(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
        {
            if (MultiLanguageKeyboardBaseController.KeyType.OUTPUT == keyType)
            {
                Debug.Log("[TalratixDynamicSessionUiController][OnEnterKeyPressed] User press enter, close keyboard");
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(this.gameObject.GetInstanceID());
                addressBookDetailAreaView.DisableRsrChatMessageEditBoxCursor();
            }
            else
            {
                OnViewerCanvasEnterKeyPressed(keyType, enterString);
            }
        }

        /// <summary>
        /// Edits the box text, not editingChatMessage, then copies the result into the draft. CHAR
        /// appends and enables sending; ENTER sends whatever the box holds; other key types are
        /// ignored.
        /// </summary>
        private void OnViewerCanvasEnterKeyPressed(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
        {
            if (keyType == MultiLanguageKeyboardBaseController.KeyType.BACKSPACE)
            {
                string tempString = addressBookDetailAreaView.GetRsrChatMessageEditBoxText();

                if (tempString.Length > 0)
                {
                    // Removes the last UTF-16 char, so "hi" becomes "h"; an empty box stays empty
                    // and sending is then disabled.
                    tempString = tempString.Remove(tempString.Length - 1, 1);
                }

                editingChatMessage = tempString;
                addressBookDetailAreaView.SetRsrChatMessageEditBoxText(tempString);
                addressBookDetailAreaView.EnableRsrChatMessageEditBoxCursor();
                addressBookDetailAreaView.SetRsrChatMessageSendButtonInteractable(tempString.Length == 0 ? false : true);
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.CHAR)
            {
                string tempString = addressBookDetailAreaView.GetRsrChatMessageEditBoxText() + enterString;
                editingChatMessage = tempString;
                addressBookDetailAreaView.SetRsrChatMessageEditBoxText(tempString);
                addressBookDetailAreaView.EnableRsrChatMessageEditBoxCursor();
                addressBookDetailAreaView.SetRsrChatMessageSendButtonInteractable(true);
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                editingChatMessage = addressBookDetailAreaView.GetRsrChatMessageEditBoxText();
                OnSendChatMessagePress();
            }
        }

        /// <summary>
        /// VR-mode callback with the keyboard's whole string; it replaces the draft and enables
        /// sending for any non-empty string.
        /// </summary>
        private void OnKeyboardInputChange(string inStr)
        {
            editingChatMessage = inStr;
            addressBookDetailAreaView.SetRsrChatMessageSendButtonInteractable(inStr.Length > 0);
            addressBookDetailAreaView.SetRsrChatMessageEditBoxText(inStr);
            addressBookDetailAreaView.EnableRsrChatMessageEditBoxCursor();
        }

        /// <summary>
        /// Registered with the VR keyboard; dirty-state changes are ignored.
        /// </summary>
        private void OnInputDirty(bool isDirty)
        {

        }

        /// <summary>
        /// Empty handler; closing is handled by OnKeyboardCloseBtnClicked.
        /// </summary>
        private void OnKeyboardClosed(object sender, EventArgs args)
        {

        }

        /// <summary>
        /// Routes a key press the way the keyboard would in the current mode; a CHAR key reaches
        /// OnViewerCanvasEnterKeyPressed on both paths.
        /// </summary>
        private void OnKeyPress(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            if (CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                OnViewerCanvasEnterKeyPressed(type, text);
            }
            else
            {
                OnEnterKeyPressed(type, text);
            }
        }
    }
}
