/*
 * Keeps one business friend graph session per logged-in account and routes community calls through
 * it: user profile, registration consent, organisation members, chats, notes, chat membership and
 * message notification settings. InitBusinessFriendGraphSession must run first, because
 * TryGetBusinessFriendGraphSession returns null until isInit is set. Every thin wrapper then hands
 * a null session to the caller's failure callback as a synthetic NULL_FG_SESSION error instead of
 * calling the session. The list methods fetch pages of 50 and keep asking from From + Size while
 * that is not past Total, then fill avatar URLs from the address book avatar manager. The current
 * user, the cached chats snapshot, the consent and region flags and the pending chat-notification
 * iris are shared state; UninitBusinessFriendGraphSession resets most of it.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using System;
using ViveSR.anipal.Eye;

using FriendGraph;
using FriendGraph.Business;
using FriendGraph.Model;
using static FriendGraph.Model.Configs;

namespace VRMeeting.Altatro.BusinessCommunity
{
    using FriendGraph.Business;

    /// <summary>
    /// A scene-wide MonoBehaviour reached through instance. Registering as ISDKErrorDelegate with
    /// the friend graph manager routes SDK and business-entity errors to OnSDKError.
    /// </summary>
    public class VRMeetingTALRATIXCommunityManager : MonoBehaviour, ISDKErrorDelegate, IDelegateListener
    {
        /// <summary>
        /// Cached result of the scene lookup in instance; a destroyed component compares false
        /// under Unity's object bool, so the lookup runs again.
        /// </summary>
        private static VRMeetingTALRATIXCommunityManager vrMeetingTALRATIXCommunityManager;
        public static VRMeetingTALRATIXCommunityManager instance
        {
            get
            {
                // Covers both the first access and a destroyed instance. A missing component logs
                // a warning and returns null, and the next access searches again.
                if (!vrMeetingTALRATIXCommunityManager)
                {
                    vrMeetingTALRATIXCommunityManager = GameObject.FindObjectOfType(typeof(VRMeetingTALRATIXCommunityManager)) as VRMeetingTALRATIXCommunityManager;

                    if (!vrMeetingTALRATIXCommunityManager)
                    {
                        Debug.LogWarning("[VRMeetingTALRATIXCommunityManager] There need to be one active VRMeetingTALRATIXCommunityManager script on a GameObject in your scene.");
                    }
                }
                return vrMeetingTALRATIXCommunityManager;
            }
        }

        /// <summary>
        /// Page size for the first request of each paged fetch. Later pages reuse response.Size, so
        /// the server's reported size drives paging after the first call.
        /// </summary>
        private const int retrieveDataNumberPerRequest = 50;
        /// <summary>
        /// Service name passed to GetOrgMembers for both the first and the follow-up pages of
        /// RetrieveOrgMembers.
        /// </summary>
        public const string serviceName = "talratix"; 

        /// <summary>
        /// True once a registration answer has been applied, whether by success, failure or the
        /// bypass path. GetIsUserAgreeUseCommunityService clears it before the request so that only
        /// the first callback to return changes the other flags.
        /// </summary>
        private bool hasGotUserAgreeUseCommunityService;
        /// <summary>
        /// Set true by a successful registration read or the bypass. Set false only when the
        /// failure code is "204" or "403"; other failure codes leave it unchanged.
        /// </summary>
        private bool userHasSetAgreeUseCommunityService;
        /// <summary>
        /// Mirrors user.IsUsed from a successful registration read; any failure sets it false.
        /// </summary>
        private bool isUserAgreeUseCommunityService;
        /// <summary>
        /// Set false only by failure code "403"; success, bypass and code "204" set it true.
        /// </summary>
        private bool isUserInSupportedCommunityServiceRegion;
        /// <summary>
        /// Lets pollers tell when RetrieveCurrentUser has finished. It is true after success, after
        /// failure and when fgm is null, and false only while a request is outstanding or after
        /// teardown.
        /// </summary>
        private bool isRetrievedUser;
        /// <summary>
        /// Set by current-user failure codes "40007" or "204" and cleared only after a successful
        /// read with a non-empty iri. Teardown does not reset it.
        /// </summary>
        private bool isCurrentUserNotFound;
        /// <summary>
        /// Unix time in milliseconds at which the last complete chat sync finished; it stays 0
        /// until the first full sync.
        /// </summary>
        private long lastRetrieveChatsTime;
        
        public bool HasGotUserAgreeUseCommunityService
        {
            get
            {
                return hasGotUserAgreeUseCommunityService;
            }
        }

        public bool UserHasSetAgreeUseCommunityService
        {
            get
            {
                return userHasSetAgreeUseCommunityService;
            }
        }

        public bool IsUserAgreeUseCommunityService
        {
            get
            {
                return isUserAgreeUseCommunityService;
            }
        }

        public bool IsUserInSupportedCommunityServiceRegion
        {
            get
            {
                return isUserInSupportedCommunityServiceRegion;
            }
        }

        public bool IsRetrievedUser
        {
            get
            {
                return isRetrievedUser;
            }
        }

        public bool IsCurrentUserNotFound
        {
            get
            {
                return isCurrentUserNotFound;
            }
        }

        /// <summary>
        /// Returns the same UserRelationship instance that RetrieveCurrentUser overwrites in place,
        /// so a caller holding the reference sees later updates.
        /// </summary>
        public UserRelationship Me
        {
            get
            {
                return me;
            }
        }

        /// <summary>
        /// Each completed sync replaces the list object. A reference taken earlier keeps the older
        /// snapshot rather than seeing new chats.
        /// </summary>
        public List<IBusinessChat> ChatsList { get { return chatsList; } }
        public long LastRetrieveChatsTime
        {
            get
            {
                return lastRetrieveChatsTime;
            }
        }

        /// <summary>
        /// While true, GetIsUserAgreeUseCommunityService sets all four consent and region flags
        /// true and finishes without a server call.
        /// </summary>
        private bool bypassLegalCheck = true;


        // user info
        private UserRelationship me = new UserRelationship();
        /// <summary>
        /// The setter writes the local value first and then sends it to the server. The failure
        /// handler only logs, so the local value stays as set even if the request fails.
        /// </summary>
        public bool MessageNotificationSetting
        {
            get
            {
                return Me.MessageNotification;
            }
            set
            {
                Me.MessageNotification = value;
                UpdateAllowMessageNotificationSetting(Me.MessageNotification);
            }
        }
        /// <summary>
        /// Iris of chats whose notes still count as unread. HasUnreadChat returns true while any
        /// entry remains. An entry is removed when the address book reports the chat's notes as
        /// read, and the list is emptied by a completed chat sync or by teardown.
        /// </summary>
        private List<string> unHandleChatNotesNotificationList = new List<string>();

        // chats list
        private List<IBusinessChat> updatedChatsList = new List<IBusinessChat>();
        /// <summary>
        /// The last complete chat snapshot, read by HasUnreadChat and ChatsList.
        /// </summary>
        private List<IBusinessChat> chatsList = new List<IBusinessChat>();



        [SerializeField] private BE_HostType communityServerForMasterBuild = BE_HostType.Stage;

        /// <summary>
        /// Subscribes only when business community support is on; OnDisable checks the same flag so
        /// the two calls stay paired.
        /// </summary>
        void OnEnable()
        {
            if(AddressBookUtils.IsSupportBusinessCommunity)
            {
                CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.AddressbookReadNoteCompleteEvent>(OnAddressbookReadNoteCompleteEvent);
            }
        }

        void OnDisable()
        {
            if(AddressBookUtils.IsSupportBusinessCommunity)
            {
                CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.AddressbookReadNoteCompleteEvent>(OnAddressbookReadNoteCompleteEvent);
            }
        }

        private void Update()
        {
            if(AddressBookUtils.IsSupportBusinessCommunity)
            {
            }
        }


        /// <summary>
        /// Releases the account's session and clears cached state when the component is destroyed.
        /// This is harmless after an earlier explicit uninit because isInit guards the destroy.
        /// </summary>
        void OnDestroy()
        {
            UninitBusinessFriendGraphSession();
        }


        /// <summary>
        /// Called at the end of a successful init, after fgm is set, so OnSDKError starts receiving
        /// errors reported by the manager.
        /// </summary>
        private void StartListeningFriendGraphManagerEvent()
        {
            if (fgm != null)
            {
                fgm.RegistDelegate<ISDKErrorDelegate>(this);
            }
            else
            {
                Debug.LogError("[VRMeetingTALRATIXCommunityManager][StartListeningFriendGraphManagerEvent] Unexpect case.");
            }
        }

        private void StopListeningFriendGraphManagerEvent()
        {
            if (fgm != null)
            {
                fgm.UnregistDelegate<ISDKErrorDelegate>(this);
            }
            else
            {
                Debug.LogError("[VRMeetingTALRATIXCommunityManager][StopListeningFriendGraphManagerEvent] Unexpect case.");
            }
        }

        /// <summary>
        /// Set during init and used as the key for creating, looking up and destroying the business
        /// session.
        /// </summary>
        string accountID;
        FriendGraphManager fgm;
        /// <summary>
        /// Holds the session created at init; it is only checked for null there, and later calls
        /// fetch the session through TryGetBusinessFriendGraphSession.
        /// </summary>
        BusinessFriendGraphSession friendGraphSession;
        /// <summary>
        /// Becomes true only when init completes every step. It gates
        /// TryGetBusinessFriendGraphSession and the destroy in teardown.
        /// </summary>
        private bool isInit = false;

        /// <summary>
        /// Registered with the app life-cycle manager during init; the pause status it receives is
        /// not acted on.
        /// </summary>
        void OnApplicationPauseHandler(bool pauseStatus)
        {
        }

        /// <summary>
        /// <para>init here</para>
        /// </summary>
        public void InitBusinessFriendGraphSession()
        {
            // With support off, init returns before isInit is set, so every later wrapper reports
            // the NULL_FG_SESSION error through its failure callback.
            if (!AddressBookUtils.IsSupportBusinessCommunity)
            {
                Debug.Log("[VRMeetingTALRATIXCommunityManager][InitBusinessFriendGraphSession] Business community service is disabled.");
                return;
            }

            // Both the community and sync hosts are set to Production on the shared manager's
            // configuration before the session is created.
            fgm = Singleton<FriendGraphManager>.Instance;
            fgm.Configs.CommunityHost = BE_HostType.Production;
            fgm.Configs.SyncHost = BE_HostType.Production;
            if (fgm == null)
            {
                Debug.LogError("[VRMeetingTALRATIXCommunityManager][Init] Null FriendGraphManager.");
                return;
            }

            // The account id is masked by SyncStringUtils.GetHideString before logging.
            accountID = CommonComponent.SocialManager.instance.GetLoggedAccountId();
            Debug.Log("[VRMeetingTALRATIXCommunityManager][Init] Account: " + SyncStringUtils.GetHideString(accountID, 3));
            // Creates the session under the account id with the current access token. A null
            // result stops init with isInit left false.
            friendGraphSession = fgm.CreateBusinessSession(accountID, CommonComponent.SocialManager.instance.GetAccessToken());

            if (friendGraphSession == null)
            {
                Debug.LogError("[VRMeetingTALRATIXCommunityManager][Init] Failed to init business friend graph session");
                return;
            }
            {
                Debug.Log("[VRMeetingTALRATIXCommunityManager][Init] Init business friend graph session success.");
            }

            // Pause callbacks are registered only when a life-cycle manager exists, using this
            // manager's priority slot.
            if (VRMeetingAppLifeCycleManager.instance != null)
            {
                VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.TALRATIXCommunityManager, OnApplicationPauseHandler);
            }

            StartListeningFriendGraphManagerEvent();

            // Set last, so any early return above leaves the manager uninitialised and every
            // request fails fast.
            isInit = true;
        }

        /// <summary>
        /// 離開 app 的時候關掉 business friend graph session
        /// </summary>
        public void UninitBusinessFriendGraphSession()
        {

            // Consent and retrieval flags go back to false, so the next consent read starts from
            // scratch. me, lastRetrieveChatsTime and isCurrentUserNotFound keep their values.
            hasGotUserAgreeUseCommunityService = false;
            userHasSetAgreeUseCommunityService = false;
            isUserAgreeUseCommunityService = false;
            isUserInSupportedCommunityServiceRegion = false;
            isRetrievedUser = false;

            updatedChatsList.Clear();
            chatsList.Clear();
            unHandleChatNotesNotificationList.Clear();

            // isInit is flipped before the destroy, so a second teardown call, such as the one in
            // OnDestroy, skips destroying the session again.
            if (isInit)
            {
                isInit = false;
                if (Singleton<FriendGraphManager>.Instance != null)
                {
                    Singleton<FriendGraphManager>.Instance.DestoryBusinessSession(accountID);
                }
            }
        }


        /// <summary>
        /// For some device issues so need to set a try function to get business session.
        /// </summary>
        /// <returns></returns>
        private BusinessFriendGraphSession TryGetBusinessFriendGraphSession()
        {
            // Returns the manager's session for accountID. If the manager no longer holds one, it
            // creates a new one with the current access token. Before init, or after teardown, it
            // logs and returns null, which every wrapper turns into CreateSessionErrorResponse.
            BusinessFriendGraphSession session = null;
            if (fgm != null && isInit)
            {
                session = fgm.GetBusinessSession(accountID);
                if (session == null)
                {
                    Debug.Log("[VRMeetingTALRATIXCommunityManager][TryGetBusinessFriendGraphSession] Create business session.");
                    session = fgm.CreateBusinessSession(accountID, CommonComponent.SocialManager.instance.GetAccessToken());
                }
                return session;
            }
            else
            {
                Debug.LogError("[VRMeetingTALRATIXCommunityManager][TryGetBusinessFriendGraphSession] Failed to get business session due to FriendGraphManager not init.");
                return session;
            }
        }

        #region Global delegate


        /// <summary>
        /// Only logs: the SDK error code for SDK-type errors and the CS error code for
        /// business-entity errors. Other error types produce no log, and no state changes.
        /// </summary>
        public void OnSDKError(BusinessFriendGraphSession session, ErrorResponseException exception)
        {
            if (exception.ErrorResponse.errorType == FriendGraph.ErrorResponse.ErrorType.SDK)
            {
                SDKErrorCodes sdkErrorCode = exception.ErrorResponse.SDKErrorCode;
                Debug.LogError(string.Format("[VRMeetingTALRATIXCommunityManager][OnSDKError] SDK error code: {0}", sdkErrorCode));
            }

            if (exception.ErrorResponse.errorType == FriendGraph.ErrorResponse.ErrorType.BusinessEntity)
            {
                CSErrorCodes csErrorCode = exception.ErrorResponse.CSErrorCodes;
                Debug.LogError(string.Format("[VRMeetingTALRATIXCommunityManager][OnSDKError] BE error code: {0}", csErrorCode));
            }
        }

        #endregion

        #region CommonComponent delegate

        /// <summary>
        /// A null event is ignored. Contains followed by Remove drops only the first matching iri,
        /// so a duplicated entry would need another read event.
        /// </summary>
        private void OnAddressbookReadNoteCompleteEvent(VRMeeting.Events.AddressbookReadNoteCompleteEvent theEvent)
        {
            if (theEvent != null)
            {
                if (unHandleChatNotesNotificationList.Contains(theEvent.chatIri))
                {
                    unHandleChatNotesNotificationList.Remove(theEvent.chatIri);
                }
            }
        }

        #endregion

        /// <summary>
        /// <para>Get user info (self) </para>
        /// <para>Res will contain private info </para>
        /// <para>require account ?</para>
        /// </summary>
        public void RetrieveCurrentUser()
        {
            // Cleared first so that pollers can wait on it; every exit path below sets it back to
            // true.
            isRetrievedUser = false;

            Debug.Log("[VRMeetingTALRATIXCommunityManager][RetrieveCurrentUser]");
            // With no manager there is nothing to request, so the method marks retrieval done at
            // once and lets waiting code continue.
            if (fgm == null)
            {
                isRetrievedUser = true;
                Debug.LogError("[VRMeetingTALRATIXCommunityManager][RetrieveCurrentUser] FriendGraphManager instance is null.");
                return;
            }

            // The request time is the current Unix time in milliseconds and is echoed back to both
            // callbacks.
            GetCurrentUser(DateTimeOffset.Now.ToUnixTimeMilliseconds(), delegate (BusinessFriendGraphSession session, long requestTime, IBusinessUserStatus user)
            {
                Debug.Log("[VRMeetingTALRATIXCommunityManager][RetrieveCurrentUser][onGetCurrentUserCompleted]");
                // Set before the validity checks, so a null user or an empty iri still ends the
                // wait, leaving me unchanged.
                isRetrievedUser = true;

                if (user == null)
                {
                    Debug.LogError("[VRMeetingTALRATIXCommunityManager][RetrieveCurrentUser][onGetCurrentUserCompleted] Null user data.");
                    return;
                }
                if (string.IsNullOrEmpty(user.Iri))
                {
                    Debug.LogError("[VRMeetingTALRATIXCommunityManager][RetrieveCurrentUser][onGetCurrentUserCompleted] User iri is null.");
                    return;
                }

                Debug.Log("[VRMeetingTALRATIXCommunityManager][RetrieveCurrentUser][onGetCurrentUserCompleted] Current user name: " + SyncStringUtils.GetHideString(user.Name, 3));

                // PreferredUsername, Name and Iri are compared before the JSON overwrite below,
                // because after it the old values are gone. Any difference marks the data as
                // changed; an iri difference also forces a chat resync.
                bool isDataChange = false;
                bool isIriDataChange = false;
                if (me.PreferredUsername != user.PreferredUsername)
                {
                    me.PreferredUsername = user.PreferredUsername;
                    isDataChange = true;
                }
                if (me.Name != user.Name)
                {
                    me.Name = user.Name;
                    isDataChange = true;
                }

                if (me.Iri != user.Iri)
                {
                    me.Iri = user.Iri;
                    isDataChange = true;
                    isIriDataChange = true;
                }

                // Copies every field JsonUtility serialises from the returned object into me.
                // Fields absent from that JSON keep their current values in me, and me stays the
                // same instance.
                JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(user, true), me);
                Debug.Log(string.Format("[VRMeetingTALRATIXCommunityManager][RetrieveCurrentUser][onGetCurrentUserCompleted] Searchable: {0}, show status: {1}, show location: {2}, allow friend see my friends: {3}, allow message notification: {4}", Me.Searchable, Me.ShowOnlineStatus, me.ShowOnlineLocation, Me.ListFriend, Me.MessageNotification));

                foreach (var orgId in user.OrgIds)
                {
                    Debug.Log("[VRMeetingTALRATIXCommunityManager][RetrieveCurrentUser][onGetCurrentUserCompleted] My org id: " + orgId);
                }

                // The head icon is fetched asynchronously. me.HeadIconDataUrl may be set after the
                // data-changed event below has fired, and a failed fetch only logs.
                AddressBook.VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(new List<string> { user.Iri }, () =>
                      {
                          me.HeadIconDataUrl = AddressBook.VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(user.Iri);
                          if (string.IsNullOrEmpty(me.HeadIconDataUrl))
                          {
                              Debug.Log("[VRMeetingTALRATIXCommunityManager][RetrieveCurrentUser][onGetCurrentUserCompleted] My head icon url is null.");
                          }
                      }, (errString) =>
                      {
                          Debug.LogError("[VRMeetingTALRATIXCommunityManager][RetrieveCurrentUser] Failed to get my head icon url");
                      });

                // Listeners are notified only when one of the three compared fields changed. An
                // iri change first starts RetrieveChats with null callbacks, so the chat snapshot
                // is rebuilt for the new identity.
                if (isDataChange)
                {
                    Debug.Log("[VRMeetingTALRATIXCommunityManager][RetrieveCurrentUser][onGetCurrentUserCompleted] Trigger BusinessCommunityCurrentUserDataChanged.");
                    if (isIriDataChange)
                    {
                        RetrieveChats(null, null);
                    }
                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.BusinessCommunity.BusinessCommunityCurrentUserDataChanged());
                }
                // Reached only with a non-null user and a non-empty iri, so a later success clears
                // an earlier not-found result.
                isCurrentUserNotFound = false;

            }, (session, requestTime, errorResponse) =>
            {
                Debug.LogError("[VRMeetingTALRATIXCommunityManager][RetrieveCurrentUser][onGetCurrentUserFailed] errorResponse: " + errorResponse.Msg + ", code: " + errorResponse.Code);
                // Only these two codes mark the user as not found; any other failure leaves
                // isCurrentUserNotFound at its previous value.
                if (errorResponse.Code == "40007" || errorResponse.Code == "204")
                {
                    isCurrentUserNotFound = true;
                }
                isRetrievedUser = true;
            }, null);
        }

        /// <summary>
        /// Routes to session.GetUser. With no session, the failure callback receives the synthetic
        /// session error with the same request time. The service argument is not forwarded.
        /// </summary>
        private void GetCurrentUser(long requestTime, CompletedCallback<IBusinessUserStatus> onCompleted, FailedCallback onFailed, string service = null)
        {
            BusinessFriendGraphSession session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                if (onFailed != null)
                {
                    onFailed(session, requestTime, CreateSessionErrorResponse());
                }
            }
            else
            {
                session.GetUser(requestTime, onCompleted, onFailed);
            }
        }

        /// <summary>
        /// Turns the session callbacks into plain Actions. Success raises
        /// FriendGraphCurrentUserDataChanged but does not touch me, so Me shows the new values only
        /// after another RetrieveCurrentUser.
        /// </summary>
        public void PatchUser(string newName, string email, string summary, string title, Action onCompleted, Action<ErrorResponse> onFailed)
        {
            Debug.Log("[VRMeetingTALRATIXCommunityManager][PatchUserName]");
            PatchUser(newName, email, summary, title, DateTimeOffset.Now.ToUnixTimeMilliseconds(), delegate (BusinessFriendGraphSession session, long requestTime, IBusinessUserStatus userStatus)
            {
                Debug.Log("[VRMeetingTALRATIXCommunityManager][PatchUserName][onPatchUserNameCompleted]");

                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.FriendGraph.FriendGraphCurrentUserDataChanged());

                if (onCompleted != null)
                {
                    onCompleted();
                }
            }, delegate (BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError("[VRMeetingTALRATIXCommunityManager][PatchUserName][onPatchUserNameFailed]");
                if (onFailed != null)
                {
                    onFailed(errorResponse);
                }
            });
        }

        /// <summary>
        /// Same null-session pattern as the other wrappers; with a session it forwards all four
        /// profile fields unchanged.
        /// </summary>
        private void PatchUser(string newName, string email, string summary, string title, long requestTime, CompletedCallback<IBusinessUserStatus> onCompleted, FailedCallback onFailed)
        {
            BusinessFriendGraphSession session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                if (onFailed != null)
                {
                    onFailed(session, requestTime, CreateSessionErrorResponse());
                }
            }
            else
            {
                session.PatchUser(newName, email, summary, title, requestTime, onCompleted, onFailed);
            }
        }

        /// <summary>
        /// Collects every member of an organisation into orgMembers, which both local functions
        /// share through the closure. Each page callback requests the next page with itself as
        /// callback. Example: Total 120 gives requests from 0, 50 and 100, and stops when 100 + 50
        /// = 150 exceeds 120. With Total 100, the &lt;= test still asks once more from 100.
        /// </summary>
        public void RetrieveOrgMembers(string orgId, Action<List<UserRelationship>> onCompleted, Action<ErrorResponse> onFailed)
        {
            List<UserRelationship> orgMembers = new List<UserRelationship>();

            void onGetOrgMembersCompleted(BusinessFriendGraphSession session, long requestTime, IBusinessUsers response)
            {
                // A null response ends the whole fetch through onCompleted with the members
                // gathered so far, not through onFailed.
                if (response == null || response.Data == null)
                {
                    Debug.LogError("[VRMeetingTALRATIXCommunityManager][RetrieveOrgMembers][onCompleted] Null data.");
                    onCompleted?.Invoke(orgMembers);
                    return;
                }

                Debug.Log(string.Format("[VRMeetingTALRATIXCommunityManager][RetrieveOrgMembers][onCompleted] From {0} size {1} total {2} Data size {3}", response.From, response.Size, response.Total, response.Data.Count));
                foreach (var user in response.Data)
                {
                    UserRelationship orgMember = new UserRelationship();
                    // A JSON round trip converts each SDK user into a UserRelationship.
                    JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(user, true), orgMember);
                    orgMembers.Add(orgMember);
                }

                if (response.From + response.Size <= response.Total)
                {
                    Debug.Log(string.Format("[VRMeetingTALRATIXCommunityManager][RetrieveOrgMembers][onCompleted] Get more data. From {0} size {1}", response.From + response.Size, response.Size));
                    GetOrgMembers(orgId, response.From + response.Size, response.Size, serviceName, requestTime, onGetOrgMembersCompleted, onGetOrgMembersFailed);
                }
                else
                {
                    Debug.Log("[VRMeetingTALRATIXCommunityManager][RetrieveOrgMembers][onCompleted] No more data. Retrieve head icons.");
                    // After the last page, head icon URLs come from the avatar manager's cache
                    // first. Members still without one are fetched in a single batch and filled in
                    // afterwards.
                    List<string> noIconUrlUserIris = new List<string>();
                    foreach (var orgMember in orgMembers)
                    {
                        orgMember.HeadIconDataUrl = AddressBook.VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(orgMember.Iri);
                        if (string.IsNullOrEmpty(orgMember.HeadIconDataUrl))
                        {
                            noIconUrlUserIris.Add(orgMember.Iri);
                        }
                    }

                    if (noIconUrlUserIris.Count > 0)
                    {
                        AddressBook.VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(noIconUrlUserIris, () =>
                        {
                            foreach (var orgMember in orgMembers)
                            {
                                if (noIconUrlUserIris.Contains(orgMember.Iri))
                                {
                                    orgMember.HeadIconDataUrl = AddressBook.VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(orgMember.Iri);
                                }
                            }
                            onCompleted?.Invoke(orgMembers);
                        }, (errString) =>
                        {
                            Debug.LogError("[VRMeetingTALRATIXCommunityManager][RetrieveOrgMembers][onCompleted] Failed to get head icon urls");
                            // An avatar fetch error still completes with the full member list;
                            // members whose icon could not be loaded keep an empty URL.
                            onCompleted?.Invoke(orgMembers);
                        });
                    }
                    else
                    {
                        onCompleted?.Invoke(orgMembers);
                    }
                }
            }

            // A failure on any page reports only the error; members collected from earlier pages
            // are not passed on.
            void onGetOrgMembersFailed(BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError("[VRMeetingTALRATIXCommunityManager][RetrieveOrgMembers][onFailed]");
                onFailed?.Invoke(errorResponse);
            }

            Debug.Log("[VRMeetingTALRATIXCommunityManager][RetrieveOrgMembers] From 0, size " + retrieveDataNumberPerRequest);
            // A missing manager reports the same synthetic session error that the wrappers use, so
            // callers handle both cases one way.
            if (fgm == null)
            {
                Debug.LogError("[VRMeetingTALRATIXCommunityManager][RetrieveOrgMembers] FriendGraphManager instance is null.");
                onFailed?.Invoke(CreateSessionErrorResponse());
                return;
            }


            // The first request time is reused for every later page, because each page callback
            // passes on the requestTime it received.
            GetOrgMembers(orgId, 0, retrieveDataNumberPerRequest, VRMeetingTALRATIXCommunityManager.serviceName, DateTimeOffset.Now.ToUnixTimeMilliseconds(), onGetOrgMembersCompleted, onGetOrgMembersFailed);
        }

        /// <summary>
        /// 
        /// GET api/users/orgId
        /// </summary>
        public void GetOrgMembers(string orgId, int from, int size, string service, long requestTime, CompletedCallback<IBusinessUsers> onCompleted, FailedCallback onFailed)
        {
            BusinessFriendGraphSession session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                if (onFailed != null)
                {
                    onFailed(session, requestTime, CreateSessionErrorResponse());
                }
            }
            else
            {
                session.GetOrgMembers(orgId, from, size, service, requestTime, onCompleted, onFailed);
            }
        }

        /// <summary>
        /// 
        /// GET api/users/me/registration
        /// <para>userStatus.IsUsedCommunityService</para>
        /// <para>true: means use</para>
        /// <para>false: means not use</para>
        /// </summary>
        public void GetIsUserAgreeUseCommunityService(Action completedCallback = null)
        {
            if (bypassLegalCheck)
            {
                hasGotUserAgreeUseCommunityService = true;
                isUserAgreeUseCommunityService = true;
                userHasSetAgreeUseCommunityService = true;
                isUserInSupportedCommunityServiceRegion = true;

                completedCallback?.Invoke();
                return;
            }

            // Cleared so the guard in both callbacks lets exactly one of them apply its result; a
            // second callback only logs.
            hasGotUserAgreeUseCommunityService = false;
            GetIsusedCommunityService(DateTimeOffset.Now.ToUnixTimeMilliseconds(), delegate (BusinessFriendGraphSession session, long requestTime, IBusinessUserStatus user)
            {
                if (hasGotUserAgreeUseCommunityService == false)
                {
                    Debug.Log(string.Format("[VRMeetingTALRATIXCommunityManager][GetIsUserAgreeUseCommunityService][OnGetIsUseCommunityServiceCompleted] Used community service: {0}", user.IsUsed));
                    hasGotUserAgreeUseCommunityService = true;

                    // api return 200 mean is also need to deal terms agreement checking
                    userHasSetAgreeUseCommunityService = true;
                    isUserInSupportedCommunityServiceRegion = true;

                    isUserAgreeUseCommunityService = user.IsUsed;

                    completedCallback?.Invoke();
                }
                else
                {
                    Debug.LogError("[VRMeetingTALRATIXCommunityManager][GetIsUserAgreeUseCommunityService][OnGetIsUseCommunityServiceCompleted] Failed callback or time out callback has been called.");
                }
            }, delegate (BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                // Any failure means no consent. Code "204" means the user has not decided yet but
                // may still agree; "403" means not decided and not in a supported region. Other
                // codes leave those two flags as they were before.
                if (hasGotUserAgreeUseCommunityService == false)
                {
                    Debug.Log("[VRMeetingTALRATIXCommunityManager][GetIsUserAgreeUseCommunityService][OnGetIsUseCommunityServiceFailed] " + errorResponse.Code + " " + errorResponse.Msg);
 
                    hasGotUserAgreeUseCommunityService = true;
                    isUserAgreeUseCommunityService = false;

                    if (errorResponse.Code == "204")
                    {
                        userHasSetAgreeUseCommunityService = false;

                        // not in region but user not set agreement before => user still can set to agree
                        isUserInSupportedCommunityServiceRegion = true;
                    }
                    else if (errorResponse.Code == "403")
                    {
                        userHasSetAgreeUseCommunityService = false;

                        isUserInSupportedCommunityServiceRegion = false;
                    }

                    completedCallback?.Invoke();
                }
                else
                {
                    Debug.LogError("[VRMeetingTALRATIXCommunityManager][GetIsUserAgreeUseCommunityService][OnGetIsUseCommunityServiceFailed] Completed callback or time out callback has been called.");
                }
            });
        }

        /// <summary>
        /// Standard wrapper; the session answer carries IsUsed, which
        /// GetIsUserAgreeUseCommunityService copies into the flags.
        /// </summary>
        private void GetIsusedCommunityService(long requestTime, CompletedCallback<IBusinessUserStatus> onCompleted, FailedCallback onFailed)
        {
            BusinessFriendGraphSession session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                if (onFailed != null)
                {
                    onFailed(session, requestTime, CreateSessionErrorResponse());
                }
            }
            else
            {
                session.GetIsusedCommunityService(requestTime, onCompleted, onFailed);
            }
        }

        /// <summary>
        /// PATCH api/users/me/registration
        /// </summary>
        /// <param name="isused"></param>
        /// <param name="requestTime"></param>
        /// <param name="onCompleted"></param>
        /// <param name="onFailed"></param>
        public void SetIsusedCommunityService(bool isused, long requestTime,
            CompletedCallback<IBusinessUserStatus> onCompleted, FailedCallback onFailed)
        {
            BusinessFriendGraphSession session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                if (onFailed != null)
                {
                    onFailed(session, requestTime, CreateSessionErrorResponse());
                }
            }
            else
            {
                session.SetIsusedCommunityService(isused, requestTime, onCompleted, onFailed);
            }
        }

        /// <summary>
        /// Converts the SDK users into UserProfile objects through a JSON round trip, then adds
        /// head icon and snapshot URLs. A user missing either URL in the cache is refetched in one
        /// batch. If that fetch fails, the list is still returned with whatever URLs were found.
        /// </summary>
        public void GetUsersInfoListWithAvatarIconUrl(IUser[] users, string service, Action<List<UserProfile>> onCompleted, Action<ErrorResponse> onFailed)
        {
            Debug.Log("[VRMeetingTALRATIXCommunityManager][GetUsersInfoListWithAvatarIconUrl]");
            GetUsersInfoList(users, service, DateTimeOffset.Now.ToUnixTimeMilliseconds(), delegate (BusinessFriendGraphSession session, long requestTime, IBusinessUsers response)
            {
                Debug.Log(string.Format("[VRMeetingTALRATIXCommunityManager][GetUsersInfoListWithAvatarIconUrl][onGetUsersInfoListWithAvatarIconUrlCompleted] Total {0}", response.Total));
                List<UserProfile> usersInfoList = new List<UserProfile>();
                foreach (IBusinessUser user in response.Data)
                {
                    UserProfile userProfile = new UserProfile();
                    JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(user, true), userProfile);
                    usersInfoList.Add(userProfile);
                }

                List<string> noIconUrlUserIris = new List<string>();
                foreach (UserProfile userProfile in usersInfoList)
                {
                    userProfile.HeadIconDataUrl = AddressBook.VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(userProfile.Iri);
                    userProfile.SnapshotDataUrl = AddressBook.VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarSnapshotUrlByIri(userProfile.Iri);
                    // One missing URL is enough to add the iri, and after the fetch both URLs are
                    // read again for that user.
                    if (string.IsNullOrEmpty(userProfile.HeadIconDataUrl) || string.IsNullOrEmpty(userProfile.SnapshotDataUrl))
                    {
                        noIconUrlUserIris.Add(userProfile.Iri);
                    }
                }
                if (noIconUrlUserIris.Count > 0)
                {
                    AddressBook.VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(noIconUrlUserIris, () =>
                    {
                        foreach (UserProfile userProfile in usersInfoList)
                        {
                            if (noIconUrlUserIris.Contains(userProfile.Iri))
                            {
                                userProfile.HeadIconDataUrl = AddressBook.VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(userProfile.Iri);
                                userProfile.SnapshotDataUrl = AddressBook.VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarSnapshotUrlByIri(userProfile.Iri);
                            }
                        }
                        onCompleted?.Invoke(usersInfoList);
                    }, (errString) =>
                    {
                        Debug.LogError("[VRMeetingTALRATIXCommunityManager][GetUsersInfoListWithAvatarIconUrl][onGetUsersInfoListWithAvatarIconUrlCompleted] Failed to get head icon urls");
                        onCompleted?.Invoke(usersInfoList);
                    });
                }
                else
                {
                    onCompleted?.Invoke(usersInfoList);
                }
            }, (session, requestTime, errorResponse) =>
            {
                Debug.LogError("[VRMeetingTALRATIXCommunityManager][GetUsersInfoListWithAvatarIconUrl][onGetUsersInfoListWithAvatarIconUrlFailed] errorResponse: " + errorResponse.Msg + ", code: " + errorResponse.Code);
                onFailed?.Invoke(errorResponse);
            });
        }

        /// <summary>
        /// Forwards the user array and service unchanged; with no session, onFailed receives the
        /// synthetic error.
        /// </summary>
        public void GetUsersInfoList(IUser[] users, string service, long requestTime, CompletedCallback<IBusinessUsers> onCompleted, FailedCallback onFailed)
        {
            BusinessFriendGraphSession session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                if (onFailed != null)
                {
                    onFailed(session, requestTime, CreateSessionErrorResponse());
                }
            }
            else
            {
                session.GetUsersInfoList(users, service, requestTime, onCompleted, onFailed);
            }
        }
        

        /// <summary>
        /// PATCH api/users/me/action/messageNotification
        /// </summary>
        /// <param name="allow"></param>
        public void UpdateAllowMessageNotificationSetting(bool allow)
        {
            Debug.Log(string.Format("[VRMeetingTALRATIXCommunityManager][UpdateAllowMessageNotificationSetting] Set to {0}", allow));
            SetMessageNotification(allow, DateTimeOffset.Now.ToUnixTimeMilliseconds(), onUpdateAllowMessageNotificationSettingCompleted, onUpdateAllowMessageNotificationSettingFailed);
        }

        private void onUpdateAllowMessageNotificationSettingCompleted(BusinessFriendGraphSession session, long requestTime, IBusinessUserStatus resp)
        {
            Debug.Log(string.Format("[VRMeetingTALRATIXCommunityManager][UpdateAllowMessageNotificationSetting][onUpdateAllowMessageNotificationSettingCompleted] Message notification: {0}", resp.MessageNotification));

        }

        private void onUpdateAllowMessageNotificationSettingFailed(BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse)
        {
            Debug.LogError("[VRMeetingTALRATIXCommunityManager][UpdateAllowMessageNotificationSetting][onUpdateAllowMessageNotificationSettingFailed] errorResponse: " + errorResponse.Msg + ", code: " + errorResponse.Code);
        }

        /// <summary>
        /// Standard wrapper around session.SetMessageNotification with the same null-session
        /// handling.
        /// </summary>
        private void SetMessageNotification(bool messageNotification, long requestTime, CompletedCallback<IBusinessUserStatus> onCompleted, FailedCallback onFailed)
        {
            BusinessFriendGraphSession session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                if (onFailed != null)
                {
                    onFailed(session, requestTime, CreateSessionErrorResponse());
                }
            }
            else
            {
                session.SetMessageNotification(messageNotification, requestTime, onCompleted, onFailed);
            }
        }

        /// <summary>
        /// list joined chats / dm
        /// </summary>
        public void RetrieveChats(Action<List<TALRATIXCommunityUserStatus>> onCompleted, Action<ErrorResponse> onFailed)
        {
            void onGetChatsCompleted(BusinessFriendGraphSession session, long requestTime, IBusinessChats response)
            {
                // A null response stops paging without an event; chatsList keeps the previous
                // snapshot and updatedChatsList keeps the partial pages.
                if (response == null || response.Data == null)
                {
                    Debug.LogError("[VRMeetingTALRATIXCommunityManager][RetrieveChats][onCompleted] Null data.");
                    return;
                }

                Debug.Log(string.Format("[VRMeetingTALRATIXCommunityManager][RetrieveChats][onCompleted] From {0} size {1} total {2}", response.From, response.Size, response.Total));
                updatedChatsList.AddRange(response.Data);
                if (response.From + response.Size <= response.Total)
                {
                    Debug.Log(string.Format("[VRMeetingTALRATIXCommunityManager][RetrieveChats][onCompleted] Get more data. From {0} size {1}", response.From + response.Size, response.Size));
                    GetChats(response.From + response.Size, response.Size, requestTime, onGetChatsCompleted, onGetChatsFailed);
                }
                else
                {
                    Debug.Log(string.Format("[VRMeetingTALRATIXCommunityManager][RetrieveChats][onCompleted] No more data."));

                    // Recorded only when the last page arrives, so a sync that fails midway leaves
                    // the previous timestamp.
                    lastRetrieveChatsTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();

                    // Except uses the default equality of IBusinessChat instances and returns
                    // distinct items. Example: an old snapshot {A, B} and a new one {B, C} give
                    // removed {A} and added {C}.
                    List<IBusinessChat> removedChats = chatsList.Except(updatedChatsList).ToList();
                    List<IBusinessChat> addedChats = updatedChatsList.Except(chatsList).ToList();
                    // Copied so that clearing updatedChatsList at the start of the next sync does
                    // not empty the published snapshot.
                    chatsList = new List<IBusinessChat>(updatedChatsList);
                    // Pending notification iris are dropped once a full sync lands; HasUnreadChat
                    // then relies on each chat's UnreadCount.
                    unHandleChatNotesNotificationList.Clear();
                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.FriendGraph.BusinessCommunityChatsChanged(removedChats, addedChats));
                }
            }

            // A page failure only logs, so no change event fires and chatsList keeps the last
            // complete snapshot.
            void onGetChatsFailed(BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError("[VRMeetingTALRATIXCommunityManager][RetrieveChats][onFailed]");
            }


            // Each missing consent condition is logged, and the fetch below runs whether or not
            // the conditions hold.
            if (!HasGotUserAgreeUseCommunityService || !UserHasSetAgreeUseCommunityService || !IsUserAgreeUseCommunityService)
            {
                if (!HasGotUserAgreeUseCommunityService)
                {
                    Debug.LogError("[VRMeetingTALRATIXCommunityManager][RetrieveChats] Has not retrieved user agreement data of community service.");
                }
                if (!UserHasSetAgreeUseCommunityService)
                {
                    Debug.LogError("[VRMeetingTALRATIXCommunityManager][RetrieveChats] User has not set agreement data.");
                }
                if (!IsUserAgreeUseCommunityService)
                {
                    Debug.LogError("[VRMeetingTALRATIXCommunityManager][RetrieveChats] User does not agree to use Chat.");
                }
            }

            // Emptied before the first page so that the accumulated result holds only this sync's
            // chats.
            updatedChatsList.Clear();

            Debug.Log("[VRMeetingTALRATIXCommunityManager][RetrieveChats] From 0, size " + retrieveDataNumberPerRequest);
            GetChats(0, retrieveDataNumberPerRequest, DateTimeOffset.Now.ToUnixTimeMilliseconds(), onGetChatsCompleted, onGetChatsFailed);
        }

        /// <summary>
        /// GET api/chats
        /// </summary>
        public void GetChats(int from, int size, long requestTime, CompletedCallback<IBusinessChats> onCompleted, FailedCallback onFailed)
        {
            BusinessFriendGraphSession session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                if (onFailed != null)
                {
                    onFailed(session, requestTime, CreateSessionErrorResponse());
                }
            }
            else
            {
                session.GetChats(from, size, requestTime, onCompleted, onFailed);
            }
        }


        /// <summary>
        /// GET api/actors/:{targetChatIri}/notes
        /// time order: new -> old
        /// next page param {targetNoteIri}, {dataRange: before / after, size}
        /// </summary>
        public void GetChatNotes(string targetChatIri, Action<long, List<IBusinessNote>> onComplete, FailedCallback onFailed)
        {
            List<IBusinessNote> notesList = new List<IBusinessNote>();

            void onGetNotesCompleted(BusinessFriendGraphSession session, long requestTime, IBusinessNotes response)
            {
                if (response == null || response.Data == null)
                {
                    Debug.LogError("[VRMeetingTALRATIXCommunityManager][GetChatNotes][onGetNotesCompleted] Null data.");
                    return;
                }
                Debug.Log(string.Format("[VRMeetingTALRATIXCommunityManager][GetChatNotes][onGetNotesCompleted] From {0} size {1} total {2}", response.From, response.Size, response.Total));
                notesList.AddRange(response.Data);
                if (response.From + response.Size <= response.Total)
                {
                    Debug.Log(string.Format("[VRMeetingTALRATIXCommunityManager][GetChatNotes][onGetNotesCompleted] Get more data. From {0} size {1}", response.From + response.Size, response.Size));
                    GetNotesWithIri(targetChatIri, response.From + response.Size, response.Size, requestTime, onGetNotesCompleted, onGetNotesFailed);
                }
                else
                {
                    Debug.Log(string.Format("[VRMeetingTALRATIXCommunityManager][GetChatNotes][onGetNotesCompleted] No more data."));
                    onComplete?.Invoke(requestTime, notesList);
                }
            }

            void onGetNotesFailed(BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError("[VRMeetingTALRATIXCommunityManager][GetChatNotes][onFailed]");
                onFailed?.Invoke(session, requestTime, errorResponse);
            }

            // Paging starts at offset 0 with the default page size; later pages use response.Size.
            int getNotesFrom = 0;
            Debug.Log(string.Format("[VRMeetingTALRATIXCommunityManager][GetChatNotes] From {0}, size {1}", getNotesFrom, retrieveDataNumberPerRequest));
            GetNotesWithIri(targetChatIri, getNotesFrom, retrieveDataNumberPerRequest, DateTimeOffset.Now.ToUnixTimeMilliseconds(), onGetNotesCompleted, onGetNotesFailed);
        }
        
        /// <summary>
        /// 
        /// targetNoteIri: first note in response
        /// </summary>
        public void GetChatNotesWithIri(string targetChatIri, string targetNoteIri, Action<long, List<IBusinessNote>> onComplete, FailedCallback onFailed)
        {
            List<IBusinessNote> notesList = new List<IBusinessNote>();

            int getNotesFrom = 0;
            bool isFindTargetNote = false;

            void onGetNotesCompleted(BusinessFriendGraphSession session, long requestTime, IBusinessNotes response)
            {
                if (response == null || response.Data == null)
                {
                    Debug.LogError("[VRMeetingTALRATIXCommunityManager][GetChatNotesWithIri][onGetNotesCompleted] Null data.");
                    return;
                }
                Debug.Log(string.Format("[VRMeetingTALRATIXCommunityManager][GetChatNotesWithIri][onGetNotesCompleted] From {0} size {1} total {2}", response.From, response.Size, response.Total));
                notesList.AddRange(response.Data);
                // The search covers everything gathered so far, so a target found on any page
                // stops further requests.
                if (notesList.Find(x => x.Iri == targetNoteIri) != null)
                {
                    isFindTargetNote = true;
                }
                if (response.From + response.Size <= response.Total && !isFindTargetNote && targetNoteIri != "")
                {
                    Debug.Log(string.Format("[VRMeetingTALRATIXCommunityManager][GetChatNotesWithIri][onCompleted] Get more data. From {0} size {1}", response.From + response.Size, response.Size));
                    GetNotesWithIri(targetChatIri, response.From + response.Size, response.Size, requestTime, onGetNotesCompleted, onGetNotesFailed);
                }
                else
                {
                    Debug.Log(string.Format("[VRMeetingTALRATIXCommunityManager][GetChatNotesWithIri][onCompleted] No more data."));
                    onComplete?.Invoke(requestTime, notesList);
                }
            }

            void onGetNotesFailed(BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError("[VRMeetingTALRATIXCommunityManager][GetChatNotesWithIri][onFailed]");
                onFailed?.Invoke(session, requestTime, errorResponse);
            }

            Debug.Log(string.Format("[VRMeetingTALRATIXCommunityManager][GetChatNotesWithIri] From {0}, size {1}", getNotesFrom, retrieveDataNumberPerRequest));
            GetNotesWithIri(targetChatIri, getNotesFrom, retrieveDataNumberPerRequest, DateTimeOffset.Now.ToUnixTimeMilliseconds(), onGetNotesCompleted, onGetNotesFailed);
        }

        /// <summary>
        /// GET api/actors/:{targetActorIri}/notes
        /// time order: new -> old
        /// next page param {targetNoteIri}, {dataRange: before / after, size}
        /// </summary>
        public void GetNotesWithIri(string targetActorIri, int from, int size, long requestTime, CompletedCallback<IBusinessNotes> onCompleted, FailedCallback onFailed)
        {
            BusinessFriendGraphSession session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                if (onFailed != null)
                {
                    onFailed(session, requestTime, CreateSessionErrorResponse());
                }
            }
            else
            {
                session.GetNotesWithIri(targetActorIri, from, size, requestTime, onCompleted, onFailed);
            }
        }


        /// <summary>
        /// GET api/actors/:{targetActorIri}/notes
        /// time order: new -> old
        /// next page param {targetNoteIri}, {dataRange: before / after, size}
        /// </summary>
        public void GetNotesAfterNote(string targetActorIri, string targetNoteIri, int from, int size, long requestTime, CompletedCallback<IBusinessNotes> onCompleted, FailedCallback onFailed)
        {
            BusinessFriendGraphSession session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                if (onFailed != null)
                {
                    onFailed(session, requestTime, CreateSessionErrorResponse());
                }
            }
            else
            {
                session.GetNotesAfterNote(targetActorIri, targetNoteIri, from, size, requestTime, onCompleted, onFailed);
            }
        }

        /// <summary>
        /// GET api/actors/:{targetActorIri}/notes
        /// time order: new -> old
        /// next page param {targetNoteIri}, {dataRange: before / after, size}
        /// </summary>
        public void GetNotesBeforeNote(string targetActorIri, string targetNoteIri, int from, int size, long requestTime, CompletedCallback<IBusinessNotes> onCompleted, FailedCallback onFailed)
        {
            BusinessFriendGraphSession session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                if (onFailed != null)
                {
                    onFailed(session, requestTime, CreateSessionErrorResponse());
                }
            }
            else
            {
                session.GetNotesBeforeNote(targetActorIri, targetNoteIri, from, size, requestTime, onCompleted, onFailed);
            }
        }

        /// <summary>
        /// Mute and unmute pass only the target iri; neither changes chatsList, whose data updates
        /// on the next RetrieveChats.
        /// </summary>
        public void MuteChat(string targetActorIri, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            BusinessFriendGraphSession session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                if (onFailed != null)
                {
                    onFailed(session, requestTime, CreateSessionErrorResponse());
                }
            }
            else
            {
                session.MuteChat(targetActorIri, requestTime, onCompleted, onFailed);
            }
        }

        public void UnmuteChat(string targetActorIri, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            BusinessFriendGraphSession session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                if (onFailed != null)
                {
                    onFailed(session, requestTime, CreateSessionErrorResponse());
                }
            }
            else
            {
                session.UnmuteChat(targetActorIri, requestTime, onCompleted, onFailed);
            }
        }

        /// <summary>
        /// delete chat of me
        /// </summary>
        /// <param name="targetActorIri"></param>
        /// <param name="onCompleted"></param>
        /// <param name="onFailed"></param>
        public void DeleteNotes(string targetActorIri, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            BusinessFriendGraphSession session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                if (onFailed != null)
                {
                    onFailed(session, requestTime, CreateSessionErrorResponse());
                }
            }
            else
            {
                session.DeleteNotes(targetActorIri, requestTime, onCompleted, onFailed);
            }
        }


        /// <summary>
        /// api/chats/:{chatIri}/members
        /// </summary>
        public void LeaveGroupChat(IChat chat, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            BusinessFriendGraphSession session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                if (onFailed != null)
                {
                    onFailed(session, requestTime, CreateSessionErrorResponse());
                }
            }
            else
            {
                session.LeaveGroupChat(chat, requestTime, onCompleted, onFailed);
            }
        }

        /// <summary>
        /// <para>POST api/chats</para>
        /// <para>Create a group chat or a group session chat</para>
        /// <para>If parameter orgId has value, the chat is a group session, otherwise the chat is a group chat</para>
        /// </summary>
        public void CreateGroupChat(string name, string summary, IUser[] users, string orgId, bool isSession, long requestTime, CompletedCallback<IBusinessChat> onCompleted, FailedCallback onFailed)
        {
            BusinessFriendGraphSession session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                if (onFailed != null)
                {
                    onFailed(session, requestTime, CreateSessionErrorResponse());
                }
            }
            else
            {
                session.CreateGroupChat(name, summary, users, orgId, isSession, requestTime, onCompleted, onFailed);
            }
        }

        /// <summary>
        /// <para>PATCH api/chats/:{chatIri}</para>
        /// <para>Patch chat name</para>
        /// </summary>
        public void PatchChat(string name, string summary, IChat chat, long requestTime, CompletedCallback<IBusinessChat> onCompleted, FailedCallback onFailed)
        {
            BusinessFriendGraphSession session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                if (onFailed != null)
                {
                    onFailed(session, requestTime, CreateSessionErrorResponse());
                }
            }
            else
            {
                session.PatchChat(name, summary, chat, requestTime, onCompleted, onFailed);
            }
        }

        /// <summary>
        /// PUT api/chats/:{groupChatIri}/members
        /// !permission control
        /// </summary>
        public void AddGroupChatMembers(string targetGroupIri, IUser[] users, long requestTime, CompletedCallback<IGroupChatMemberResponse> onCompleted, FailedCallback onFailed)
        {
            BusinessFriendGraphSession session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                if (onFailed != null)
                {
                    onFailed(session, requestTime, CreateSessionErrorResponse());
                }
            }
            else
            {
                session.AddGroupChatMembers(targetGroupIri, users, requestTime, onCompleted, onFailed);
            }
        }

        /// <summary>
        /// DELETE api/chats/:{groupChatIri}/members
        /// </summary>
        public void RemoveFriendGroupMembers(string targetGroupIri, IUser[] users, long requestTime, CompletedCallback<IGroupChatMemberResponse> onCompleted, FailedCallback onFailed)
        {
            BusinessFriendGraphSession session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                if (onFailed != null)
                {
                    onFailed(session, requestTime, CreateSessionErrorResponse());
                }
            }
            else
            {
                session.RemoveFriendGroupMembers(targetGroupIri, users, requestTime, onCompleted, onFailed);
            }
        }

        /// <summary>
        /// Pending notification iris take precedence; otherwise it looks for any chat in the cached
        /// snapshot with UnreadCount above 0. Example: no pending iris and chats with counts 0, 0
        /// and 3 give true. The answer is only as fresh as the last completed sync.
        /// </summary>
        public bool HasUnreadChat()
        {
            if (unHandleChatNotesNotificationList.Count > 0)
            {
                return true;
            }

            foreach (var conv in chatsList)
            {
                if (conv.ReadStatus.UnreadCount > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a new SDK-type error whose Msg and Code are both the NULL_FG_SESSION name. Code
        /// checks against numeric strings, such as "40007" in RetrieveCurrentUser or "204" and
        /// "403" in the consent check, never match it.
        /// </summary>
        private FriendGraph.ErrorResponse CreateSessionErrorResponse()
        {
            ErrorResponse errorResponse = new ErrorResponse();
            errorResponse.errorType = ErrorResponse.ErrorType.SDK;
            errorResponse.Msg = SDKErrorCodes.NULL_FG_SESSION.ToString();
            errorResponse.Code = SDKErrorCodes.NULL_FG_SESSION.ToString();
            return errorResponse;
        }

    }
}
