/*
 * Keeps one signed-in user's FriendGraph data cached and relays the session's notifications as
 * EventBus events; the global alias names UserOnLineInfoStatus as UserOnLineLocationInfo across
 * the compilation. InitFriendGraphSession opens the session, registers this component for four
 * notification kinds, and then reads the current user. Only after that read succeeds does it read
 * friends and chats. Each list read walks the server's pages by calling itself from its own
 * completion callback, swaps the cached list after the last page and raises one event. Public
 * calls go through WithSession, and Update reads chats again every autoRefreshPeriod seconds.
 */
global using UserOnLineLocationInfo = FriendGraph.Model.UserOnLineInfoStatus;
using System;
using System.Collections.Generic;
using System.Linq;
using CommonComponent;
using FriendGraph;
using FriendGraph.Model;
using UnityEngine;
using VRMeeting.Events.FriendGraph;

namespace VRMeeting.AddressBook
{
    /// <summary>
    /// The signed-in user's address book over their FriendGraph community session: who they are, their friends and
    /// chats, the calls the address book makes, and the session's notifications raised as FriendGraph* events.
    /// Calls that change the user's chat list read it again before they report back, as the server tells only the others.
    /// </summary>
    public class VRMeetingAddressBookDataManager : MonoBehaviour, INotesChangedDelegate, IChatListUpdateDelegate, IFriendListDelegate, IUserOnlineStatusUpdateDelegate
    {
        private static VRMeetingAddressBookDataManager vrMeetingAddressBookDataManager;
        /// <summary>
        /// FindObjectOfType runs only while the cached reference tests false, which Unity's bool
        /// operator also does for destroyed objects. If no component is active, it logs a warning
        /// and returns null on every access, so callers must handle null.
        /// </summary>
        public static VRMeetingAddressBookDataManager instance
        {
            get
            {
                if (!vrMeetingAddressBookDataManager)
                {
                    vrMeetingAddressBookDataManager = FindObjectOfType(typeof(VRMeetingAddressBookDataManager)) as VRMeetingAddressBookDataManager;
                    if (!vrMeetingAddressBookDataManager)
                    {
                        Debug.LogWarning("[VRMeetingAddressBookDataManager] There need to be one active VRMeetingAddressBookDataManager script on a GameObject in your scene.");
                    }
                }
                return vrMeetingAddressBookDataManager;
            }
        }

        /// <summary>
        /// Size of the first request in each paged read; later pages reuse the Size the server
        /// reports back, not this constant.
        /// </summary>
        private const int retrieveDataNumberPerRequest = 50;

        /// <summary>
        /// Seconds between chat reads in Update; at zero or below, a new read starts every frame,
        /// because the deadline is always already reached.
        /// </summary>
        [SerializeField] private float autoRefreshPeriod = 60f;

        /// <summary>
        /// Kept so WithSession can build the session-closed error for this account; null until
        /// InitFriendGraphSession runs.
        /// </summary>
        private string accountID;
        /// <summary>
        /// Needed again in OnDestroy to unregister; OnDestroy skips unregistering while it is null.
        /// </summary>
        private FriendGraphManager fgm;
        private FriendGraphSession friendGraphSession;
        /// <summary>
        /// A Time.time deadline that is pushed forward when a refresh starts, not when it finishes,
        /// so a reply slower than the period lets two reads overlap.
        /// </summary>
        private float nextAutoRefreshTime;
        /// <summary>
        /// Unix milliseconds set only after every page of a chat read has arrived; it stays 0 until
        /// the first read completes.
        /// </summary>
        private long lastRetrieveChatsTime;
        /// <summary>
        /// An empty relationship until GetCurrentUser succeeds; GetIriByBRARIBEXAccount still
        /// searches it in that state.
        /// </summary>
        private UserRelationship me = new UserRelationship();
        /// <summary>
        /// Replaced by a new list on each read rather than edited, apart from OnChatUpdated
        /// swapping one entry, so a reference taken earlier through ChatsList goes stale.
        /// </summary>
        private List<IChat> chatsList = new List<IChat>();
        /// <summary>
        /// Like chatsList, it is replaced whole after each complete friend read.
        /// </summary>
        private List<IUserRelationship> friendList = new List<IUserRelationship>();

        public UserRelationship Me { get { return me; } }
        public List<IChat> ChatsList { get { return chatsList; } }
        public long LastRetrieveChatsTime { get { return lastRetrieveChatsTime; } }
        public List<IUserRelationship> FriendList { get { return friendList; } }
        /// <summary>
        /// Builds a new filtered list on each access, so changing the result does not change
        /// friendList.
        /// </summary>
        public List<IUserRelationship> FavoriteList { get { return friendList.Where(x => x.Favorite).ToList(); } }

        /// <summary>Opens the signed-in account's community session (at sign-in) and reads the user, their friends and chats.</summary>
        public void InitFriendGraphSession()
        {
            fgm = Singleton<FriendGraphManager>.Instance;
            accountID = SocialManager.instance.GetLoggedAccountId();
            Debug.Log("[VRMeetingAddressBookDataManager][InitFriendGraphSession] Account: " + SyncStringUtils.GetHideString(accountID, 3));
            // CreateSession takes the account and its access token. A null result stops here
            // before any delegate is registered, and every later WithSession call then fails with
            // the session-closed error.
            friendGraphSession = fgm.CreateSession(accountID, SocialManager.instance.GetAccessToken());
            if (friendGraphSession == null)
            {
                Debug.LogError("[VRMeetingAddressBookDataManager][InitFriendGraphSession] Failed to init friend graph session");
                return;
            }
            // Registering before the first reads means notifications that arrive during those
            // reads are already handled; each handler drops other sessions' notifications.
            fgm.RegistNotesChangedDelegate(this);
            fgm.RegistChatListUpdateDelegate(this);
            fgm.RegistFriendListChangedDelegate(this);
            fgm.RegistUserOnlineStatusUpdateDelegate(this);
            // The first automatic chat read is one full period away, because RetrieveChats below
            // reads the chats now.
            nextAutoRefreshTime = Time.time + autoRefreshPeriod;
            // If GetCurrentUser fails, only an error is logged: friends are then read only on a
            // friend-list notification, and chats on a notification or the timer in Update.
            friendGraphSession.GetCurrentUser(Now(), (session, requestTime, user) =>
            {
                // The SDK's user must be a UserRelationship, or this cast throws and neither list
                // is read.
                me = (UserRelationship)user;
                EventBus.TriggerEvent(new FriendGraphCurrentUserDataChanged());
                // Both reads run at the same time, and each raises its own event when its last
                // page arrives, in whatever order the replies come.
                RetrieveFriends(null);
                RetrieveChats(null);
            }, OnFailed("GetCurrentUser"));
        }

        private void Update()
        {
            // friendGraphSession stays null until a session opens, so nothing refreshes before
            // sign-in or after a failed CreateSession.
            if (friendGraphSession != null && Time.time >= nextAutoRefreshTime)
            {
                nextAutoRefreshTime = Time.time + autoRefreshPeriod;
                RetrieveChats(() => EventBus.TriggerEvent(new FriendGraphAutoRefresh()));
            }
        }

        private void OnDestroy()
        {
            // Delegates are registered only after a session is made, so there is nothing to
            // unregister without one.
            if (friendGraphSession != null && fgm != null)
            {
                fgm.UnregistNotesChangedDelegate(this);
                fgm.UnregistChatListUpdateDelegate(this);
                fgm.UnregistFriendListChangedDelegate(this);
                fgm.UnregistUserOnlineStatusUpdateDelegate(this);
            }
        }

        /// <summary>
        /// Each request is stamped with local Unix milliseconds; the callbacks receive this value
        /// as their requestTime argument.
        /// </summary>
        private static long Now()
        {
            return DateTimeOffset.Now.ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// The returned callback only logs errorResponse.Msg under the call's name. The calling
        /// operation's own completion never runs, so a failed page leaves the cached list unchanged
        /// and raises no event.
        /// </summary>
        private static FailedCallback OnFailed(string call)
        {
            return (session, requestTime, errorResponse) => Debug.LogError("[VRMeetingAddressBookDataManager][" + call + "][onFailed] " + errorResponse.Msg);
        }

        /// <summary>Runs a call on the session; without one the call fails as the SDK fails a closed session.</summary>
        private void WithSession(long requestTime, FailedCallback onFailed, Action<FriendGraphSession> call)
        {
            // With no session, onFailed runs at once, inside this call, and call does not run; if
            // onFailed is null, nothing happens at all.
            if (friendGraphSession == null)
            {
                onFailed?.Invoke(null, requestTime, ErrorResponseException.SessionCloseException(accountID).ErrorResponse);
                return;
            }
            call(friendGraphSession);
        }

        #region Retrieve

        /// <summary>Reads every page of the user's chats; raises FriendGraphChatsChanged with the chats that left and joined.</summary>
        private void RetrieveChats(Action completed)
        {
            // Pages collect here, and chatsList is swapped only after the last page, so readers
            // never see a half-read list.
            List<IChat> updatedChatsList = new List<IChat>();
            void onGetChatsCompleted(FriendGraphSession session, long requestTime, IChats response)
            {
                updatedChatsList.AddRange(response.Data);
                // The first page's requestTime is carried to every following page. For example,
                // From 0 with Size 50 and Total 120 asks for the page at 50, then the page at 100,
                // and stops there because 100 plus the reported Size is no longer below 120.
                if (response.From + response.Size < response.Total)
                {
                    session.GetChats(response.From + response.Size, response.Size, requestTime, onGetChatsCompleted, OnFailed("RetrieveChats"));
                    return;
                }
                lastRetrieveChatsTime = Now();
                // Removed chats are cached chats whose TargetIri is missing from the new read.
                List<IChat> removedChats = chatsList.Where(x => !updatedChatsList.Exists(y => y.TargetIri == x.TargetIri)).ToList();
                // A chat counts as new unless a cached chat matches it on TargetIri, latest note
                // iri and name together. A present chat with a new note or a new name is therefore
                // listed as new without being listed as removed; two null notes match each other.
                List<IChat> newChats = updatedChatsList.Where(x => !chatsList.Exists(y => y.TargetIri == x.TargetIri && y.Note?.Iri == x.Note?.Iri && y.Name == x.Name)).ToList();
                chatsList = updatedChatsList;
                Debug.Log($"[VRMeetingAddressBookDataManager][RetrieveChats] total:{chatsList.Count}, removed:{removedChats.Count}, new:{newChats.Count}");
                EventBus.TriggerEvent(new FriendGraphChatsChanged(removedChats, newChats));
                completed?.Invoke();
            }
            WithSession(Now(), OnFailed("RetrieveChats"), session => session.GetChats(0, retrieveDataNumberPerRequest, Now(), onGetChatsCompleted, OnFailed("RetrieveChats")));
        }

        /// <summary>
        /// Pages the same way as RetrieveChats, but it replaces friendList whole, and
        /// FriendGraphFriendListChanged carries no list of changes.
        /// </summary>
        private void RetrieveFriends(Action completed)
        {
            List<IUserRelationship> updatedFriendList = new List<IUserRelationship>();
            void onGetFriendsCompleted(FriendGraphSession session, long requestTime, IUsers response)
            {
                updatedFriendList.AddRange(response.Data);
                if (response.From + response.Size < response.Total)
                {
                    session.GetFriendList(response.From + response.Size, response.Size, requestTime, onGetFriendsCompleted, OnFailed("RetrieveFriends"));
                    return;
                }
                friendList = updatedFriendList;
                EventBus.TriggerEvent(new FriendGraphFriendListChanged());
                completed?.Invoke();
            }
            WithSession(Now(), OnFailed("RetrieveFriends"), session => session.GetFriendList(0, retrieveDataNumberPerRequest, Now(), onGetFriendsCompleted, OnFailed("RetrieveFriends")));
        }

        /// <summary>The user's muted chats from `from`, `size` a page; every page after it too when retrieveAll.</summary>
        public void RetrieveMutedChats(int from, int size, bool retrieveAll, long requestTime, Action<List<Chat>> onCompleted, Action<ErrorResponse> onFailed)
        {
            // Unlike the other paged reads, this uses the caller's requestTime and failure
            // callback, and every failure, a missing session included, reaches onFailed as just
            // the ErrorResponse.
            List<Chat> mutedChats = new List<Chat>();
            void onGetMutedChatsCompleted(FriendGraphSession session, long time, IChats response)
            {
                // Cast<Chat> throws if the SDK returns a chat that is not a Chat; the exception is
                // thrown inside the page callback.
                mutedChats.AddRange(response.Data.Cast<Chat>());
                // When retrieveAll is false, only the first page is delivered, even if more
                // remain.
                if (retrieveAll && response.From + response.Size < response.Total)
                {
                    session.GetMutedChats(response.From + response.Size, response.Size, time, onGetMutedChatsCompleted, onGetMutedChatsFailed);
                    return;
                }
                onCompleted?.Invoke(mutedChats);
            }
            void onGetMutedChatsFailed(FriendGraphSession session, long time, ErrorResponse errorResponse)
            {
                onFailed?.Invoke(errorResponse);
            }
            WithSession(requestTime, onGetMutedChatsFailed, session => session.GetMutedChats(from, size, requestTime, onGetMutedChatsCompleted, onGetMutedChatsFailed));
        }

        #endregion

        #region Chats

        /// <summary>
        /// Looks only in the cached list, so it returns null for a chat that has not been read yet
        /// or has already been removed.
        /// </summary>
        public IChat GetChatByIri(string chatIri)
        {
            return chatsList.Find(x => x.TargetIri == chatIri);
        }

        /// <summary>
        /// Asks the server and leaves chatsList unchanged, unlike ReadChatAgain, which also updates
        /// the cached entry.
        /// </summary>
        public void GetChat(string targetIri, long requestTime, CompletedCallback<IChat> onCompleted, FailedCallback onFailed)
        {
            WithSession(requestTime, onFailed, session => session.GetChat(targetIri, requestTime, onCompleted, onFailed));
        }

        /// <summary>Every page of a group chat's members.</summary>
        public void GetGroupChatAllMembers(IChat chat, Action<IChat, List<IUserRelationship>> onCompleted)
        {
            List<IUserRelationship> members = new List<IUserRelationship>();
            void onGetMembersCompleted(FriendGraphSession session, long requestTime, IUsers response)
            {
                members.AddRange(response.Data);
                if (response.From + response.Size < response.Total)
                {
                    session.GetGroupChatMembers(chat, response.From + response.Size, response.Size, requestTime, onGetMembersCompleted, OnFailed("GetGroupChatAllMembers"));
                    return;
                }
                // Failures are only logged, so onCompleted never runs if any page fails.
                onCompleted?.Invoke(chat, members);
            }
            WithSession(Now(), OnFailed("GetGroupChatAllMembers"), session => session.GetGroupChatMembers(chat, 0, retrieveDataNumberPerRequest, Now(), onGetMembersCompleted, OnFailed("GetGroupChatAllMembers")));
        }

        public void MuteChat(string chatIri, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            WithSession(requestTime, onFailed, session => session.MuteChat(chatIri, requestTime, onCompleted, onFailed));
        }

        public void UnmuteChat(string chatIri, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            WithSession(requestTime, onFailed, session => session.UnmuteChat(chatIri, requestTime, onCompleted, onFailed));
        }

        /// <summary>Deletes the chat's history for the user; the chat leaves their list.</summary>
        public void HideChat(string chatIri, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            // onCompleted waits for a full chat read, so FriendGraphChatsChanged is raised before
            // the caller hears back; if that read fails, onCompleted never runs.
            WithSession(requestTime, onFailed, session => session.HideChat(chatIri, requestTime, (s, t) => RetrieveChats(() => onCompleted?.Invoke(s, t)), onFailed));
        }

        public void LeaveGroupChat(IChat chat, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            // The same wait for RetrieveChats applies as in HideChat.
            WithSession(requestTime, onFailed, session => session.LeaveGroupChat(chat, requestTime, (s, t) => RetrieveChats(() => onCompleted?.Invoke(s, t)), onFailed));
        }

        public void CreateGroupChat(string name, string summary, IUserRelationship[] users, long requestTime, CompletedCallback<IChat> onCompleted, FailedCallback onFailed)
        {
            // The chat passed to onCompleted is the server's create reply, not the entry that the
            // chat read puts into chatsList.
            WithSession(requestTime, onFailed, session => session.CreateGroupChat(name, summary, users, requestTime, (s, t, chat) => RetrieveChats(() => onCompleted?.Invoke(s, t, chat)), onFailed));
        }

        /// <summary>Renames the group chat (and its summary); raises FriendGraphChatUpdateEvent with it.</summary>
        public void EditGroupChatProfile(string name, string summary, IChat chat, long requestTime, CompletedCallback<IChat> onCompleted, FailedCallback onFailed)
        {
            // The cache and FriendGraphChatUpdateEvent are updated before onCompleted, so event
            // listeners see the new name first.
            WithSession(requestTime, onFailed, session => session.PatchChat(name, summary, chat, requestTime, (s, t, patched) =>
            {
                OnChatUpdated(patched, t);
                onCompleted?.Invoke(s, t, patched);
            }, onFailed));
        }

        public void CreateGroupChatMember(IChat chat, IUserRelationship[] users, long requestTime, CompletedCallback<IGroupChatMemberResponse> onCompleted, FailedCallback onFailed)
        {
            WithSession(requestTime, onFailed, session => session.CreateGroupChatMember(chat, users, requestTime, onCompleted, onFailed));
        }

        public void RemoveGroupChatMember(IChat chat, IUserRelationship user, long requestTime, CompletedCallback<IGroupChatMemberResponse> onCompleted, FailedCallback onFailed)
        {
            WithSession(requestTime, onFailed, session => session.RemoveGroupChatMember(chat, user, requestTime, onCompleted, onFailed));
        }

        public void SearchPrivateChatsName(string keyword, int from, int size, long requestTime, CompletedCallback<IChats> onCompleted, FailedCallback onFailed)
        {
            WithSession(requestTime, onFailed, session => session.SearchPrivateChatsName(keyword, from, size, requestTime, onCompleted, onFailed));
        }

        public void SearchGroupChatsName(string keyword, int from, int size, long requestTime, CompletedCallback<IChats> onCompleted, FailedCallback onFailed)
        {
            WithSession(requestTime, onFailed, session => session.SearchGroupChatsName(keyword, from, size, requestTime, onCompleted, onFailed));
        }

        public void SearchNotesContent(string keyword, int from, int size, long requestTime, CompletedCallback<IChats> onCompleted, FailedCallback onFailed)
        {
            WithSession(requestTime, onFailed, session => session.SearchNotesContent(keyword, from, size, requestTime, onCompleted, onFailed));
        }

        private void OnChatUpdated(IChat chat, long requestTime)
        {
            // The cached chat is replaced in place by TargetIri; a chat that is not in the cache
            // is not added, yet the event still fires.
            int index = chatsList.FindIndex(x => x.TargetIri == chat.TargetIri);
            if (index >= 0)
            {
                chatsList[index] = chat;
            }
            EventBus.TriggerEvent(new FriendGraphChatUpdateEvent(chat, requestTime));
        }

        #endregion

        #region Notes

        /// <summary>The chat's newest page of notes, newest first.</summary>
        public void GetChatNotes(string targetChatIri, Action<long, List<INote>> onComplete, FailedCallback onFailed)
        {
            long requestTime = Now();
            // Only one page of up to retrieveDataNumberPerRequest notes is read; onComplete
            // receives the request time and that page's list.
            WithSession(requestTime, onFailed, session => session.GetNotesWithIri(targetChatIri, 0, retrieveDataNumberPerRequest, requestTime,
                (s, t, response) => onComplete?.Invoke(t, response.Data), onFailed));
        }

        /// <summary>The chat's notes, newest first, page after page until the target note is among them.</summary>
        public void GetChatNotesWithIri(string targetChatIri, string targetNoteIri, Action<long, List<INote>> onComplete, FailedCallback onFailed)
        {
            List<INote> notesList = new List<INote>();
            void onGetNotesCompleted(FriendGraphSession session, long requestTime, INotes response)
            {
                notesList.AddRange(response.Data);
                // Paging stops once the target note is among the notes read so far or all pages
                // are read, so a target that is absent loads the whole history. For example, a
                // target on the third page of 50 stops after 150 notes.
                if (response.From + response.Size < response.Total && !notesList.Exists(x => x.Iri == targetNoteIri))
                {
                    session.GetNotesWithIri(targetChatIri, response.From + response.Size, response.Size, requestTime, onGetNotesCompleted, onFailed);
                    return;
                }
                onComplete?.Invoke(requestTime, notesList);
            }
            long time = Now();
            WithSession(time, onFailed, session => session.GetNotesWithIri(targetChatIri, 0, retrieveDataNumberPerRequest, time, onGetNotesCompleted, onFailed));
        }

        public void GetNotesBeforeNote(string targetIri, string noteIri, int from, int size, long requestTime, CompletedCallback<INotes> onCompleted, FailedCallback onFailed)
        {
            WithSession(requestTime, onFailed, session => session.GetNotesBeforeNote(targetIri, noteIri, from, size, requestTime, onCompleted, onFailed));
        }

        public void ReadNotes(string chatIri, INote note, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            WithSession(requestTime, onFailed, session => session.ReadNotes(chatIri, note, requestTime, onCompleted, onFailed));
        }

        /// <summary>Sends a note; the sender's own note is read back and raised as the others hear of it.</summary>
        public void CreateNote(string targetIri, string msg, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            WithSession(requestTime, onFailed, session => session.CreateNote(targetIri, msg, requestTime, (s, t) =>
            {
                // The newest note is read right after sending. It is the sender's own note unless
                // another note arrived in between; an empty reply raises no event, but onCompleted
                // still runs.
                s.GetNotesWithIri(targetIri, 0, 1, t, (s2, t2, notes) =>
                {
                    if (notes.Data.Count > 0)
                    {
                        EventBus.TriggerEvent(new FriendGraphNoteChanged(targetIri, notes.Data[0]));
                    }
                    onCompleted?.Invoke(s, t);
                }, onFailed);
            }, onFailed));
        }

        #endregion

        #region Users

        public bool IsUserMyFriend(string preferredUsername)
        {
            // Matches PreferredUsername against cached friends only, so the result is stale until
            // the next friend read.
            return friendList.Exists(x => x.PreferredUsername == preferredUsername);
        }

        /// <summary>The BRARIBEX account id of a user the address book knows (a friend or a chat member); "" for others.</summary>
        public string GetBRARIBEXAccountByIri(string iri)
        {
            // Friends are searched first, then the members of every cached chat; each cached chat
            // must carry Member data, or SelectMany throws.
            IUserRelationship user = friendList.Find(x => x.Iri == iri) ?? chatsList.SelectMany(x => x.Member.Data).FirstOrDefault(x => x.Iri == iri);
            // A user who is found but is not a UserStatus also gives "", the same as a user who is
            // not found.
            return user is UserStatus status ? status.UserId : "";
        }

        /// <summary>The iri of a user the address book knows (the signed-in user, a friend or a chat member) by their BRARIBEX account; null for others.</summary>
        public string GetIriByBRARIBEXAccount(string account)
        {
            // The signed-in user is checked first, then friends, then chat members, and the first
            // match wins; users that are not UserStatus never match.
            return new IUserRelationship[] { me }.Concat(friendList).Concat(chatsList.SelectMany(x => x.Member.Data))
                .FirstOrDefault(x => x is UserStatus status && status.UserId == account)?.Iri;
        }

        public void GetUserProfile(IUserRelationship user, long requestTime, CompletedCallback<IUserProfile> onCompleted, FailedCallback onFailed, string service)
        {
            WithSession(requestTime, onFailed, session => session.GetUserProfile(user, requestTime, onCompleted, onFailed, service));
        }

        public void GetUsersOnlineLocationsAndStatuses(IUser[] users, string service, long requestTime, Action<List<UserOnLineLocationInfo>, long> onCompleted, FailedCallback onFailed)
        {
            // onCompleted receives the response's Data first and the request time second.
            WithSession(requestTime, onFailed, session => session.GetUsersOnlineLocationsAndStatuses(users, service, requestTime,
                (s, t, response) => onCompleted?.Invoke(response.Data, t), onFailed));
        }

        #endregion

        #region FriendGraph delegates (the manager calls them for every session; the signed-in user's are handled)

        public void OnNotesChanged(FriendGraphSession session, INotificationEventArgs<INoteNotification> notification)
        {
            // The manager reports notifications for every session, so only this component's own
            // session gets past this check.
            if (session != friendGraphSession)
            {
                return;
            }
            // The event is raised straight from the notification without touching chatsList, so
            // the cached chat's latest note stays old until the next chat read.
            EventBus.TriggerEvent(new FriendGraphNoteChanged(notification.EventArgs.TargetChatIri, notification.EventArgs.Note));
        }

        public void OnMutedNotesChanged(FriendGraphSession session, INotificationEventArgs<INoteNotification> notification)
        {
            // Notes in muted chats raise the same event as any other note; no muting filter is
            // applied here.
            OnNotesChanged(session, notification);
        }

        public void OnChatProfileChanged(FriendGraphSession session, INotificationEventArgs<IChatProfileNotification> notification)
        {
            // A profile or member change reads that one chat again instead of the whole list.
            ReadChatAgain(session, notification.EventArgs.TargetChatIri);
        }

        public void OnChatMembersChanged(FriendGraphSession session, INotificationEventArgs<IChatNotification> notification)
        {
            ReadChatAgain(session, notification.EventArgs.TargetChatIri);
        }

        private void ReadChatAgain(FriendGraphSession session, string chatIri)
        {
            if (session != friendGraphSession)
            {
                return;
            }
            // The fetched chat replaces its cached entry through OnChatUpdated, which raises the
            // update event with the new request time.
            session.GetChat(chatIri, Now(), (s, t, chat) => OnChatUpdated(chat, t), OnFailed("ReadChatAgain"));
        }

        public void OnJoinOrLeaveChat(FriendGraphSession session, INotificationEventArgs<IChatNotification> notification)
        {
            if (session != friendGraphSession)
            {
                return;
            }
            // Joining or leaving changes which chats exist, so the full list is read and compared
            // with the cache.
            RetrieveChats(null);
        }

        public void OnNoteReadNumUpdate(FriendGraphSession session, INotificationEventArgs<INoteReadNotification> notification)
        {
        }

        public void OnChatListChange(FriendGraphSession session, INotificationEventArgs<IUsersListNotification> notification)
        {
            if (session != friendGraphSession)
            {
                return;
            }
            // FriendGraphChatListRefresh is raised after the FriendGraphChatsChanged that
            // RetrieveChats raises.
            RetrieveChats(() => EventBus.TriggerEvent(new FriendGraphChatListRefresh()));
        }

        public void OnFriendListChange(FriendGraphSession session, INotificationEventArgs<IUsersListNotification> notification)
        {
            if (session != friendGraphSession)
            {
                return;
            }
            // Only the friend list is read again; chats are left as they are.
            RetrieveFriends(null);
        }

        public void OnUserOnlineStatusUpdate(FriendGraphSession session, INotificationEventArgs<IOnlineStatus> notification)
        {
        }

        public void OnOtherUserOnlineStatusUpdate(FriendGraphSession session, INotificationEventArgs<IUserOnlineStatusChangeNotification> notification)
        {
            if (session != friendGraphSession)
            {
                return;
            }
            IUserOnlineStatusChangeNotification change = notification.EventArgs;
            // Only the status word is converted; Iri and Locations pass through as the
            // notification sent them.
            EventBus.TriggerEvent(new FriendGraphOtherUserOnlineStatusChanged(change.Iri, ToUserStatus(change.OnlineStatus), change.Locations));
        }

        /// <summary>The server's online status words as the app's statuses ("idle" and unknown words are offline).</summary>
        private static Users.UserStatus ToUserStatus(string onlineStatus)
        {
            // Matching is exact and case-sensitive, so "Online" maps to Offline.
            switch (onlineStatus)
            {
                case "online": return Users.UserStatus.Online;
                case "busy": return Users.UserStatus.Busy;
                case "be-right-back": return Users.UserStatus.BeRightBack;
                case "do-not-disturb": return Users.UserStatus.DoNotDisturb;
                default: return Users.UserStatus.Offline;
            }
        }

        #endregion
    }
}
