/*
 * Drives the profile pane of the address-book detail area. Selecting a user shows a loading
 * screen, then starts two independent requests: one for the profile and avatar snapshot, and one
 * for online status and location. Each result is written into the view, and the status result also
 * decides whether the private-talk button is enabled. While the component is enabled it registers
 * RTM invite callbacks and event-bus listeners, and OnDisable removes the same set. The success
 * callbacks compare against currentUser so that a late reply for a previously selected user does
 * not overwrite the pane, and the button handlers pass currentUser to callbacks assigned from
 * outside.
 */
using System;
using CommonComponent;
using FriendGraph;
using FriendGraph.Model;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.AgoraRtm;
using VRMeeting.AddressBook;
using VRMeeting.Adapters;
using VRMeeting.Events;
using VRMeeting.Events.FriendGraph;
using VRMeeting.Events.Multiplayer;
using VRMeeting.PrivateTalk;
using VRMeeting.UI;
using VRMeeting.Users;
using VRMeeting.UI.Lobby;
using VRMeeting.UI.RoomInfo;
using VRMeeting.UI.RoomMember;
using VRMeeting.WebAPI;
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using VRMeeting.Tutorial.Event;
using System.ComponentModel;
using VRMeeting.AgoraRtm.SyncRTMCore;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX {
    using UserStatus = VRMeeting.Users.UserStatus;
    /// <summary>
    /// Sits between the view (addressBookDetailAreaView) and the data managers; it holds the
    /// selected user and the account last cleared for private talk.
    /// </summary>
    public class AddressBookDetailAreaProfileController : MonoBehaviour {
        [SerializeField] private AddressBookDetailAreaView addressBookDetailAreaView;
        [SerializeField] private AddressBookDialogManager addressBookDialogManager;
        [SerializeField] private NORVATECPanelAddressBookController norvaTecPanelAddressBookController;

        /// <summary>
        /// Assigned by the owning panel; the chat, view-more and back handlers invoke theirs with
        /// currentUser and do nothing while they are null, and ClearCallbacks nulls all five.
        /// </summary>
        public System.Action<IUserRelationship> chatCallback;
        public System.Action<IUserRelationship> viewMoreCallback;
        public System.Action<IUserRelationship> muteCallback;
        public System.Action<IUserRelationship> backCallback;
        public System.Action visitFriendSpaceCallback;

        
        /// <summary>
        /// Written only when UpdatePrivateTalkButton enables the private-talk button;
        /// OnTalkButtonPress sends whatever value was last stored here.
        /// </summary>
        private string friendUserId;
        private IEnumerator generateFriendFriendsListCoroutine;
        /// <summary>
        /// Set by SetUser, then replaced by the fetched profile object once GetUserProfile
        /// succeeds; async callbacks compare against it to tell whether their reply still belongs
        /// to the displayed user.
        /// </summary>
        private IUserRelationship currentUser;
        private IUserRelationship currentUserInSpaceOwner;
        private IUserRelationship rtmConnectedUser;
        private float nextRefreshTime;
        private const float REFRESH_DURATION = 9f;
        private CountdownTimer countdownTimer;
        public VRMeeting.AgoraRtm.InvitationData currentUserInvitation;
        private bool IsTargetUser(IUserRelationship user) {
            if (currentUser.PreferredUsername != user.PreferredUsername) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs each time the pane becomes active, so language text and the chat button's
        /// interactable state are refreshed before any listener can fire.
        /// </summary>
        public void OnEnable() {
            ChangeProfileViewLanguage();
            addressBookDetailAreaView.SetProfileChatButtonInteractable(AddressBookUtils.isSupportChatFuncs);
            // The two null slots and the handler order must match the UnRegisterInviteCallback
            // call in OnDisable exactly; otherwise a handler stays registered after the pane is
            // hidden.
            SyncRTMUserManager.instance.RegisterInviteCallback(OnPropertyChangedCalback, OnJoinChannelSuccess, OnJoinChannelFail, null, null, OnConnectionConnected, OnConnectionDisconnected, OnOwnerLeftChannel);
            EventBus.StartListeningEvent<SettingPanelOpenCloseEvent>(OnSettingPanelOpenCloseEvent);
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StartListeningEvent<PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoom);
            EventBus.StartListeningEvent<PrivateTalkStopEvent>(OnPrivateTalkStop);
            EventBus.StartListeningEvent<FriendGraphFriendListUpdateItem>(OnFriendGraphFriendListUpdateItem);
            EventBus.StartListeningEvent<FriendGraphOtherUserOnlineStatusChanged>(OnFriendGraphOtherUserOnlineStatusChanged);
        }

        /// <summary>
        /// Open dialogs are closed before unsubscribing, so no dialog is left on screen without the
        /// handlers that would react to it; every listener added in OnEnable is removed here.
        /// </summary>
        private void OnDisable() {
            addressBookDialogManager.CloseDialog();
            addressBookDialogManager.CloseWaitDialog();
            SyncRTMUserManager.instance.UnRegisterInviteCallback(OnPropertyChangedCalback,
                OnJoinChannelSuccess,
                OnJoinChannelFail, null,
                null,
                OnConnectionConnected, OnConnectionDisconnected, OnOwnerLeftChannel);
            EventBus.StopListeningEvent<SettingPanelOpenCloseEvent>(OnSettingPanelOpenCloseEvent);
            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StopListeningEvent<PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoom);
            EventBus.StopListeningEvent<PrivateTalkStopEvent>(OnPrivateTalkStop);
            EventBus.StopListeningEvent<FriendGraphFriendListUpdateItem>(OnFriendGraphFriendListUpdateItem);
            EventBus.StopListeningEvent<FriendGraphOtherUserOnlineStatusChanged>(OnFriendGraphOtherUserOnlineStatusChanged);
        }

        /// <summary>
        /// The timer advances only while it exists and reports itself running; a null timer is
        /// skipped without error.
        /// </summary>
        private void Update() {
            if (countdownTimer != null && countdownTimer.IsTimerRunning()) {
                countdownTimer.UpdateTimer();
            }
        }

        /// <summary>
        /// Applies only while the Chat tab is active and only when the event's Iri equals the
        /// displayed user's Iri, so status pushes for other contacts in the list leave this pane
        /// untouched.
        /// </summary>
        private void OnFriendGraphOtherUserOnlineStatusChanged(FriendGraphOtherUserOnlineStatusChanged arg1) {
            // Each operand guards the next: a null event, a null currentUser or a null Iri stops
            // the check before the comparison is reached.
            if (NORVATECPanelAddressBookController.isTab(NORVATECPanelAddressBookController.ActiveTab.Chat) && arg1 != null && currentUser != null && currentUser.Iri != null && arg1.userIri == currentUser.Iri) {
                UpdateCurrentOnlineStautsAndLocationUI(arg1.onlineStatusType);
                UpdateUserProfileButtons(arg1.onlineStatusType, arg1.Locations);
            }
        }

        /// <summary>
        /// Enum overload used for pushed status changes; it has no Idle case, so an Idle value
        /// falls to the default branch and shows Unknown with a warning.
        /// </summary>
        private void UpdateCurrentOnlineStautsAndLocationUI(UserStatus onlineStatusType) {
            switch (onlineStatusType) {
                case UserStatus.Online: {
                    addressBookDetailAreaView.SetStatusOnline();
                    break;
                }
                case UserStatus.Busy: {
                    addressBookDetailAreaView.SetStatusBusy();
                    break;
                }
                case UserStatus.Offline: {
                    addressBookDetailAreaView.SetStatusOffline();
                    break;
                }
                case UserStatus.BeRightBack: {
                    addressBookDetailAreaView.SetStatusBeRightBack();
                    break;
                }
                case UserStatus.DoNotDisturb: {
                    addressBookDetailAreaView.SetStatusDoNotDistrub();
                    break;
                }
                default: {
                    Debug.LogWarning($"[AddressBookDetailAreaProfileController][UpdateCurrentOnlineStautsAndLocationUI] unsupport onlineStatusType == {onlineStatusType}");
                    addressBookDetailAreaView.SetStatusUnknown();
                    break;
                }
            }
        }

        /// <summary>
        /// The Locations argument is not used here; only the private-talk button is re-evaluated
        /// from the new status.
        /// </summary>
        private void UpdateUserProfileButtons(UserStatus onlineStatusType, IUserLocation[] Locations) {
            UpdatePrivateTalkButton(currentUser, onlineStatusType);
        }

        /// <summary>
        /// Broadcasts the invite outcome together with the user selected at the moment the RTM
        /// callback fires, which need not be the user who was showing when the invite began.
        /// </summary>
        private void NotifyInviteCB(string callbackName) {
            Debug.Log($"[AddressBookDetailAreaProfileController][NotifyInviteCB] {callbackName}");
            EventBus.TriggerEvent<FriendInviteCallbackEvent>(new FriendInviteCallbackEvent(currentUser, callbackName));
        }

        public void ChangeProfileViewLanguage() {
            addressBookDetailAreaView.ChangeProfileViewLanguage();
        }

        public void EnableEmptyProfileUI(NORVATECPanelAddressBookController.ActiveTab tab) {
            addressBookDetailAreaView.EnableEmptyProfileUI(tab);
        }

        /// <summary>
        /// currentUser is assigned before either request starts, so both async replies are compared
        /// against this selection. A quicker second SetUser makes the first selection's replies
        /// stale.
        /// </summary>
        public void SetUser(NORVATECPanelAddressBookController.ActiveTab tab, IUserRelationship user) {
            currentUser = user;
            // The loading screen stays up until GetUserProfile's callbacks switch to the profile
            // or the empty-profile UI; the options menu is closed so it does not carry over from
            // the previous user.
            addressBookDetailAreaView.EnableLoadingScreen(tab);
            addressBookDetailAreaView.DisableUserProfileOptionsMenu();
            addressBookDetailAreaView.SetTargetUser(currentUser);
            GetUserProfile(tab, currentUser);
            RefreshFriendOnlineStatusAndLocation();
        }

        public void ClearCallbacks() {
            chatCallback = null;
            viewMoreCallback = null;
            muteCallback = null;
            backCallback = null;
            visitFriendSpaceCallback = null;
        }

        private bool AmIAtSelfHome() {
            bool atSelfHome = false;
            if (VRMeetingDataManager.instance.SessionData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null && CommonComponent.SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator) && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice) {
                atSelfHome = true;
            }
            Debug.Log($"[AddressBookDetailAreaProfileController][AmIAtSelfHome] Am I at self home: {atSelfHome}");
            return atSelfHome;
        }

        private bool AmIAtFriendHome(IUserRelationship user) {
            bool atFriendHome = false;
            if (VRMeetingDataManager.instance.SessionData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice && user.Iri.Contains(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator)) {
                atFriendHome = true;
            }
            Debug.Log($"[AddressBookDetailAreaProfileController][AmIAtSelfHome] Am I at friend home: {atFriendHome}");
            return atFriendHome;
        }

        private bool AreIAndFriendAtSameRoom(IUserRelationship user) {
            bool at = false;
            if (VRMeetingDataManager.instance.UsersData != null) {
                var usersInCurrentRoom = VRMeetingDataManager.instance.UsersData.AllOnlineUsers;
                if (usersInCurrentRoom != null && usersInCurrentRoom.Length > 0) {
                    foreach (var userInRoom in usersInCurrentRoom) {
                        try {
                            var userRelation = JsonConvert.DeserializeObject<UserRelationship>(userInRoom.CommunityUserData);
                            if (userRelation.PreferredUsername == user.PreferredUsername) {
                                at = true;
                                break;
                            }
                        } catch (Exception e) {
                            Debug.LogError($"[AddressBookDetailAreaProfileController][AreIAndFriendAtSameRoom] Failed to deserialize CommunityUserData of {SyncStringUtils.GetHideString(userInRoom.Profile.Name, 1)}. Message: {e.Message}.");
                        }
                    }
                }
            }
            Debug.Log($"[AddressBookDetailAreaProfileController][AreIAndFriendAtSameRoom] I and friend are at same room: {at}");
            return at;
        }

        private bool IsCurrentRoomFull() {
            int maxNumberCanJoin = 0;
            int numberNow = 1;
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.SessionData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null) {
                maxNumberCanJoin = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.maxNumberCanJoin;
            }
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null) {
                numberNow = VRMeetingDataManager.instance.UsersData.AllOnlineUsers.Length + 1;
            }
            if (numberNow < maxNumberCanJoin) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Convenience overload for the selected user; a null currentUser makes the inner overload
        /// return without sending a request.
        /// </summary>
        private void RefreshFriendOnlineStatusAndLocation() {
            RefreshFriendOnlineStatusAndLocation(currentUser);
        }

        /// <summary>
        /// Queries one user's status and location and routes the single result both to this pane
        /// and, through the event bus, to the list items.
        /// </summary>
        private void RefreshFriendOnlineStatusAndLocation(IUser user) {
            if (user == null) {
                return;
            }
            IUser[] users = new IUser[] { user };
            // The current Unix time in milliseconds is passed as the request time and comes back
            // as reqTime; it is not compared here.
            VRMeetingAddressBookDataManager.instance.GetUsersOnlineLocationsAndStatuses(users, "vvh", DateTimeOffset.Now.ToUnixTimeMilliseconds(), delegate (List<UserOnLineLocationInfo> infos, long reqTime) {
                // Only a reply with exactly one entry counts as data, matching the one-element
                // request. An empty or larger list goes down the same fallback path as a failure.
                if (infos != null && infos.Count == 1) {
                    UserOnLineLocationInfo info = infos[0];
                    // The user is compared by Iri against the current selection; if the selection
                    // has changed, the pane is not touched, but the list update below is still
                    // broadcast.
                    if (currentUser != null && currentUser.Iri == user.Iri) {
                        UpdateCurrentOnlineStautsAndLocationUI(info.OnlineStatus, info.OnlineLocation);
                        UpdatePrivateTalkButton(user, info.OnlineStatus);
                    }
                    // This class also listens for FriendGraphFriendListUpdateItem, but its handler
                    // acts only on NICKNAME items, so this LOCATION_AND_STATUS broadcast does not
                    // come back and re-trigger a refresh.
                    EventBus.TriggerEvent(new FriendGraphFriendListUpdateItem(TargetUI.LOCATION_AND_STATUS, user, info));
                    return;
                }
                Debug.LogError("[AddressBookDetailAreaProfileController][RefreshFriendOnlineAndLocation][OnSuccess] info is null");
                if (currentUser == null || currentUser.Iri != user.Iri) {
                    return;
                }
                // An empty status string is not null and matches no known value. The pane
                // therefore shows Unknown with an empty location, and a null status disables the
                // private-talk button.
                UpdateCurrentOnlineStautsAndLocationUI("", "");
                UpdatePrivateTalkButton(user, (string)null);
            }, delegate (FriendGraphSession session, long requestTime, ErrorResponse errorResponse) {
                // Failure is handled like an unusable success: logged, ignored if the selection
                // changed, otherwise Unknown status and the private-talk button disabled.
                Debug.LogError("[AddressBookDetailAreaProfileController][RefreshFriendOnlineAndLocation][OnFailed] " + errorResponse.Msg);
                if (currentUser == null || currentUser.Iri != user.Iri) {
                    return;
                }
                UpdateCurrentOnlineStautsAndLocationUI("", "");
                UpdatePrivateTalkButton(user, (string)null);
            });
            
        }

        /// <summary>
        /// String overload for backend values; it accepts the exact lower-case tokens below and
        /// maps any other text, including an empty string, to Unknown.
        /// </summary>
        private void UpdateCurrentOnlineStautsAndLocationUI(string OnlineStatus, string OnlineLocation) {
            if (OnlineStatus != null) {
                if (OnlineStatus.Equals("offline")) {
                    addressBookDetailAreaView.SetStatusOffline();
                } else if (OnlineStatus.Equals("online")) {
                    addressBookDetailAreaView.SetStatusOnline();
                } else if (OnlineStatus.Equals("busy")) {
                    addressBookDetailAreaView.SetStatusBusy();
                } else if (OnlineStatus.Equals("idle")) {
                    addressBookDetailAreaView.SetStatusIdle();
                } else if (OnlineStatus.Equals("be-right-back")) {
                    addressBookDetailAreaView.SetStatusBeRightBack();
                } else if (OnlineStatus.Equals("do-not-disturb")) {
                    addressBookDetailAreaView.SetStatusDoNotDistrub();
                } else {
                    Debug.LogWarning("[AddressBookDetailAreaProfileController][UpdateCurrentOnlineStautsAndLocationUI] unknown OnlineStatus == " + OnlineStatus);
                    addressBookDetailAreaView.SetStatusUnknown();
                }
                // Location text is cleared for offline users and shown as given otherwise. For
                // example, "busy" with a location shows Busy plus that location, while "offline"
                // shows Offline and a blank location.
                if (OnlineStatus.Equals("offline")) {
                    addressBookDetailAreaView.SetLocationInfo("");
                    return;
                }
                addressBookDetailAreaView.SetLocationInfo(OnlineLocation);
                return;
            }
            
            // A null status is treated as offline rather than unknown, and the location is
            // blanked.
            Debug.LogWarning("[AddressBookDetailAreaProfileController][UpdateCurrentOnlineStautsAndLocationUI] user.OnlineStatus == null  from BE");
            addressBookDetailAreaView.SetStatusOffline();
            addressBookDetailAreaView.SetLocationInfo("");
        }

        /// <summary>
        /// The button is enabled only when three checks pass: the account mapped from the user's
        /// Iri is among the online users in the current room, the status is Online, and the
        /// private-talk manager reports the account available. Any single failure disables it.
        /// </summary>
        private void UpdatePrivateTalkButton(IUser user, UserStatus onlineStatusType) {
            string friendAccount = VRMeetingAddressBookDataManager.instance.GetBRARIBEXAccountByIri(user.Iri);
            bool bPrivateTalkAllow = VRMeetingPrivateTalkManager.IsUserAvailablePrivateTalk(friendAccount);
            if (VRMeetingDataManager.instance.UsersData.GetOnlineUser(friendAccount) != null && onlineStatusType==UserStatus.Online && bPrivateTalkAllow) {
                // The account is stored before the button is enabled so that pressing the button
                // targets this user.
                friendUserId = friendAccount;
                addressBookDetailAreaView.EnableProfilePrivateTalkButton();
                return;
            }
            Debug.Log($"[AddressBookDetailAreaProfileController][EnableButtonsByFriendShipAndFriendStatus] friendAccount: {friendAccount}  onlineStatusType: {onlineStatusType}  bPrivateTalkAllow: {bPrivateTalkAllow}");
            addressBookDetailAreaView.DisableProfilePrivateTalkButton();
        }

        /// <summary>
        /// Same rule as the enum overload, but the status must equal the exact string "online";
        /// null, empty or any other value disables the button.
        /// </summary>
        private void UpdatePrivateTalkButton(IUser user, string OnlineStatus) {
            string friendAccount = VRMeetingAddressBookDataManager.instance.GetBRARIBEXAccountByIri(user.Iri);
            bool bPrivateTalkAllow = VRMeetingPrivateTalkManager.IsUserAvailablePrivateTalk(friendAccount);
            if (VRMeetingDataManager.instance.UsersData.GetOnlineUser(friendAccount) != null && OnlineStatus != null && OnlineStatus.Equals("online") && bPrivateTalkAllow) {
                friendUserId = friendAccount;
                addressBookDetailAreaView.EnableProfilePrivateTalkButton();
                return;
            }
            Debug.Log($"[AddressBookDetailAreaProfileController][EnableButtonsByFriendShipAndFriendStatus] friendAccount: {friendAccount}  OnlineStatus: {OnlineStatus}  bPrivateTalkAllow: {bPrivateTalkAllow}");
            addressBookDetailAreaView.DisableProfilePrivateTalkButton();
        }

        private string GetFriendAccountIdByLocationInfo(string location) {
            Debug.Log("[AddressBookDetailAreaProfileController][GetFriendAccountIdByLocationInfo] " + location);
            if (string.IsNullOrEmpty(location)) {
                return "";
            }
            string str = "";
            string[] spiltString = location.Split('|', StringSplitOptions.None);
            if (spiltString.Length == 3) {
                str = spiltString[2];
            }
            Debug.Log("[AddressBookDetailAreaProfileController][GetFriendAccountIdByLocationInfo] " + str);
            return str;
        }

        /// <summary>
        /// Shows the back button when value is true and hides it when false.
        /// </summary>
        public void EnableBackButton(bool value) {
            if (value) {
                addressBookDetailAreaView.EnableProfileBackButton();
                return;
            }
            addressBookDetailAreaView.DisableProfileBackButton();
        }

        /// <summary>
        /// Fetches the profile, replaces currentUser with the returned object, and builds the
        /// avatar sprite from a cached texture or a fresh download before leaving the loading
        /// screen.
        /// </summary>
        private void GetUserProfile(NORVATECPanelAddressBookController.ActiveTab tab, IUserRelationship user) {
            VRMeetingAddressBookDataManager.instance.GetUserProfile(user, DateTimeOffset.Now.ToUnixTimeMilliseconds(), delegate (FriendGraphSession session, long requestTime, IUserProfile response) {
                Debug.Log("[AddressBookDetailAreaProfileController][OnGetUserProfileCompleted]");
                Debug.Log("[AddressBookDetailAreaProfileController][GetUserProfile][OnGetUserProfileSuccess] " + SyncStringUtils.GetHideString(user.PreferredUsername, 3));
                
                // A reply is applied only if its PreferredUsername still matches the selection; a
                // stale reply is dropped without changing the view.
                if (currentUser.PreferredUsername == response.PreferredUsername) {
                    currentUser = response;
                    // With no snapshot URL the profile is still shown, with names only and a null
                    // sprite, so the loading screen does not stay up.
                    if (string.IsNullOrEmpty(response.SnapshotDataUrl)) {
                        Debug.LogError("[AddressBookDetailAreaProfileController][GetUserProfile][OnGetUserProfileSuccess] No snapshot url for " + SyncStringUtils.GetHideString(user.PreferredUsername, 3) + ".");
                        addressBookDetailAreaView.SetProfileUser(response.NickName, response.Name, response.PreferredUsername, null);
                        addressBookDetailAreaView.EnableUserProfileUI(tab);
                        return;
                    }
                    // A texture already held by the download manager is reused, which skips the
                    // network round trip for repeat selections.
                    Texture2D cachedTexture = VRMeetingImageDownloadManager.instance.GetTexture(response.SnapshotDataUrl);
                    if (cachedTexture == null) {
                        // The image is requested at the 512-width resize level; the pane updates
                        // only after the download completes.
                        VRMeetingImageDownloadManager.instance.DownloadImage(response.SnapshotDataUrl, VRMeetingImageDownloadManager.ResizeLevel.Width_512, delegate (string url, Texture2D texture2D) {
                            Debug.Log("[AddressBookDetailAreaProfileController][GetUserProfile][OnDownloadFullBodyAvatarSnapshotSuccess] User " + SyncStringUtils.GetHideString(response.PreferredUsername, 3));
                            // The selection is checked again here because it may have changed
                            // during the download; a mismatch only logs.
                            if (currentUser.PreferredUsername == response.PreferredUsername) {
                                
                                // The sprite covers the whole texture, and Vector2.zero puts its
                                // pivot at the bottom-left corner.
                                addressBookDetailAreaView.SetProfileUser(response.NickName, response.Name, response.PreferredUsername, Sprite.Create(texture2D, new Rect(0f, 0f, (float)texture2D.width, (float)texture2D.height), Vector2.zero));
                                addressBookDetailAreaView.EnableUserProfileUI(tab);
                                return;
                            }
                            Debug.Log("[AddressBookDetailAreaProfileController][GetUserProfile][OnDownloadFullBodyAvatarSnapshotSuccess] Do nothing due to another user selected.");
                            
                        }, delegate (string url) {
                            Debug.LogError("[AddressBookDetailAreaProfileController][GetUserProfile][OnDownloadFullBodyAvatarSnapshotFailed] User " + SyncStringUtils.GetHideString(response.PreferredUsername, 3));
                            // A failed download shows the empty-profile UI even though the profile
                            // request itself succeeded.
                            addressBookDetailAreaView.EnableEmptyProfileUI(tab);
                        });
                        return;
                    }
                    addressBookDetailAreaView.SetProfileUser(response.NickName, response.Name, response.PreferredUsername, Sprite.Create(cachedTexture, new Rect(0f, 0f, (float)cachedTexture.width, (float)cachedTexture.height), Vector2.zero));
                    addressBookDetailAreaView.EnableUserProfileUI(tab);
                }
            }, delegate (FriendGraphSession session, long requestTime, ErrorResponse errorResponse) {
                Debug.Log("[AddressBookDetailAreaProfileController][OnGetUserProfileFailed]");
                // On a failed profile request the empty-profile UI is shown only if this user is
                // still selected.
                if (currentUser.PreferredUsername == user.PreferredUsername)
                {
                    addressBookDetailAreaView.EnableEmptyProfileUI(tab);
                }
            }, null); 
        }

        #region Button
        /// <summary>
        /// Hands the displayed user to the chat callback; nothing happens until the owner assigns
        /// one.
        /// </summary>
        public void OnChatButtonPress() {
            if (chatCallback != null) {
                chatCallback(currentUser);
            }
        }

        /// <summary>
        /// Acts as a toggle: the press closes the options menu if it is open and opens it
        /// otherwise.
        /// </summary>
        public void OnOptionsButtonPress() {
            if (addressBookDetailAreaView.IsProfileOptionsMenuOpened()) {
                addressBookDetailAreaView.DisableUserProfileOptionsMenu();
                return;
            }
            addressBookDetailAreaView.EnableUserProfileOptionsMenu();
        }

        /// <summary>
        /// Opens the private-talk menu for friendUserId, the account stored the last time
        /// UpdatePrivateTalkButton enabled the button.
        /// </summary>
        public void OnTalkButtonPress() {
            Debug.Log("[AddressBookDetailAreaProfileController][OnTalkButtonPress]   userId="+friendUserId);
            EventBus.TriggerEvent<PrivateTalkMenuEvent>(new PrivateTalkMenuEvent(friendUserId, true));
        }

        private void HandleTimerTick(float timeRemaining) {
            Debug.Log($"[AddressBookDetailAreaProfileController][HandleTimerTick] {timeRemaining}");
        }

        /// <summary>
        /// Only logs the changed property name.
        /// </summary>
        private void OnPropertyChangedCalback(object sender, PropertyChangedEventArgs evt) {
                Debug.Log("AddressBookDetailAreaProfileController::OnPropertyChanged " + evt.PropertyName);
        }

        /// <summary>
        /// Join success and failure are passed on to the event bus as FriendInviteCallbackEvent,
        /// with the callback name as the discriminator string.
        /// </summary>
        private void OnJoinChannelSuccess(object sender, EventArgs args) {
            NotifyInviteCB("OnJoinChannelSuccess");
        }

        private void OnJoinChannelFail(object sender, EventArgs args) {
            Debug.LogError("[AddressBookDetailAreaProfileController][OnJoinChannelFail]");
            NotifyInviteCB("OnJoinChannelFail");
        }

        /// <summary>
        /// The connection and owner-left callbacks only log; they are registered so that the same
        /// list can be unregistered in OnDisable.
        /// </summary>
        private void OnConnectionConnected(object sender, EventArgs args) {
            Debug.Log("[AddressBookDetailAreaProfileController][OnConnectionConnected]");
        }

        private void OnConnectionDisconnected(object sender, EventArgs args) {
            Debug.Log("[AddressBookDetailAreaProfileController][OnConnectionDisconnected]");
        }

        private void OnOwnerLeftChannel(object sender, string args) {
            Debug.Log("[AddressBookDetailAreaProfileController][OnOwnerLeftChannel]");
        }

        private void OnConnectionStateChangedHandler(object sender, ConnectionStateChangedEventArgs args) {
            Debug.Log("[AddressBookDetailAreaProfileController][OnConnectionStateChangedHandler]");

        }

        /// <summary>
        /// Passes the displayed user to the back callback; nothing happens while it is null.
        /// </summary>
        public void OnBackButtonPress() {
            if (backCallback != null) {
                backCallback(currentUser);
            }
        }
        #endregion


        /// <summary>
        /// Opening or closing the settings panel closes the profile's drop-down menu so it does not
        /// stay above the settings UI.
        /// </summary>
        private void OnSettingPanelOpenCloseEvent(SettingPanelOpenCloseEvent theEvent) {
            Debug.Log("[AddressBookDetailAreaProfileController::OnSettingPanelOpenCloseEvent]");
            // The view reference is checked because the event bus can deliver this before or after
            // the serialized field is usable.
            if (addressBookDetailAreaView == null) {
                Debug.Log("[AddressBookDetailAreaProfileController::OnSettingPanelOpenCloseEvent] addressBookDetailAreaView is null.");
                return;
            }
            if (addressBookDetailAreaView.IsProfileOptionsMenuOpened()) {
                Debug.Log("[AddressBookDetailAreaProfileController::OnSettingPanelOpenCloseEvent] Close drop down menu of profile.");
                addressBookDetailAreaView.DisableUserProfileOptionsMenu();
            }
        }

        /// <summary>
        /// The room join, rejoin and leave listeners only log and do not refresh the profile or the
        /// private-talk button.
        /// </summary>
        private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent theEvent) {
            Debug.Log("[AddressBookDetailAreaProfileController::OnOtherPlayerLeftRoom]");
        }

        private void OnOtherPlayerJoinedRoom (OtherPlayerJoinedRoomEvent theEvent) {
            Debug.Log("[AddressBookDetailAreaProfileController::OnOtherPlayerJoinedRoom]");
        }

        private void OnPlayerJoinedRoom (PlayerJoinedRoomEvent theEvent) {
            Debug.Log("[AddressBookDetailAreaProfileController::OnPlayerJoinedRoom]");
        }

        private void OnPlayerReJoinedRoom (PlayerReJoinedRoomEvent theEvent) {
            Debug.Log("[AddressBookDetailAreaProfileController::OnPlayerReJoinedRoom]");
        }

        private List<AddressBookContactItemController> friendFriendsGameObjectList = new List<AddressBookContactItemController>();

        /// <summary>
        /// Passes the displayed user to the view-more callback, if one is set.
        /// </summary>
        public void OnViewMoreButtonPress() {
            if (viewMoreCallback != null) {
                viewMoreCallback(currentUser);
            }
        }

        /// <summary>
        /// A private talk ending can change whether the user is available, so status and the
        /// private-talk button are queried again for the current user.
        /// </summary>
        private void OnPrivateTalkStop(PrivateTalkStopEvent theEvent) {
            Debug.Log($"[AddressBookDetailAreaProfileController::OnPrivateTalkStop]  userId={theEvent?.userId}");
            RefreshFriendOnlineStatusAndLocation();
        }

        public void OnAddNickNamePress() {
        }

        /// <summary>
        /// Applies only nickname updates, and only while the Chat tab is active and the nickname is
        /// not null; every other item type, including the status items this class broadcasts, is
        /// ignored.
        /// </summary>
        private void OnFriendGraphFriendListUpdateItem(FriendGraphFriendListUpdateItem arg1) {
            // The nickname is not checked against currentUser, so whatever name arrives is shown
            // in the open profile.
            if (NORVATECPanelAddressBookController.isTab(NORVATECPanelAddressBookController.ActiveTab.Chat) && arg1 != null && arg1.nickName != null && arg1.targetUI == VRMeeting.Events.FriendGraph.TargetUI.NICKNAME) { 
                addressBookDetailAreaView.SetProfileUserNickName(arg1.nickName);
            }
        }
    }
}
