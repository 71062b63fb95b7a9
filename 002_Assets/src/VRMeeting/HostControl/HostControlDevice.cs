/*
 * Handles caption transcription state changes and gathers the host list for the current meeting
 * room. A transcription update shows a localized notification and, in VR, creates or stops a
 * toast. StartListeningTalratixEvent subscribes five event handlers and starts
 * RetrieveTalratixHostListCoroutine, which waits briefly for the meeting type and then, depending
 * on that type, requests building owners, space owners or the current dynamic session. Each
 * request sets one of four retrieving flags and its callbacks clear it; UpdateRequest publishes
 * talratixHostTable, inviteUserList and selfRoleList only once all four flags are false. A debug
 * GUI panel toggles dialog don't-show-again flags and clears stored preference strings.
 */
using System;
using System.Collections.Generic;
using CommonComponent;
using VRMeeting.Users;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.TALRATIX.OMC;
using VRMeeting.Altatro.IoTDevice.Utility;
using VRMeeting.HostControl.UI;
using VRMeeting.Dialog;
using SmartLocalization;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Altatro.TALRATIX;
using VRMeeting.Altatro.Presenter;
using VRMeeting.Multiplayer;
using VRMeeting.Altatro.TALRATIX.Events;
using VRMeeting.Notification;
using VRMeeting.Events.Caption;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.AssembleGroup;
using VRMeeting.TimeUtils;
using VRMeeting.PopupMessage;
using VRMeeting.ALTATROAssistant;

namespace VRMeeting.HostControl
{
    public partial class HostControlDevice : MonoBehaviour
    {
        /// <summary>
        /// Picks the message by comparing the user who started transcription with the local user:
        /// the self message for the starter, and for everyone else the localized text used as a
        /// format string with the starter's name as its argument. When transcription stops, only a
        /// host sees a notification, and it uses the Email icon instead of None.
        /// </summary>
        private void ShowTranscribeNotification(bool isTranscribing)
        {
            Debug.Log($"[{TAG}::ShowTranscribeNotification] isTranscribing: {isTranscribing}");

            Users.User user = VRMeetingDataManager.instance.UsersData.Me;
            // Stays empty when a non-host receives a stop, because no notification is raised on
            // that path.
            string msg = "";
            if (isTranscribing)
            {
                // Start Transcribe
                if (CaptionManager.instance.GetStartTranscribeUserId() == user.Profile.Id)
                {
                    string KEY_STARTED = "STRING_Transcribe_Notify_Self_Started";
                    msg = LanguageManager.Instance.GetTextValue(KEY_STARTED);
                }
                else
                {
                    string KEY_OTHERS_STARTED = "STRING_Transcribe_Notify_Others_Started";
                    string rawString = LanguageManager.Instance.GetTextValue(KEY_OTHERS_STARTED);
                    string userName = CaptionManager.instance.GetStartTranscribeUserName();
                    msg = string.Format(rawString, userName);
                }

                EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.None, msg, false));
            }
            else
            {
                // Stop Transcribe
                // Notify only the host
                if (VRMeeting.Altatro.IoTDevice.Utility.HostControlHelper.IsTalratixHost(user) == true)
                {
                    string KEY_STOPPED = "STRING_Transcribe_Notify_Stopped";
                    msg = LanguageManager.Instance.GetTextValue(KEY_STOPPED);
                    EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.Email, msg, false));
                }
            }
        }

        /// <summary>
        /// Only VR clients get a toast; non-VR mode returns before anything is logged or created.
        /// </summary>
        private void UpdateTranscribeToast(bool isTranscribing, bool isLeavingRoom)
        {
            // VR Client Only
            if(VRSystem.instance.IsNonVRMode == true)
            {
                return;
            }

            Debug.Log("[" + TAG + "::UpdateTranscribeToast] isTranscribing: " + isTranscribing);

            if (isTranscribing == true)
            {
                // A second start while a toast exists is logged and ignored, so at most one toast
                // instance is held in this field.
                if (this.transcribeToastController != null)
                {
                    Debug.LogError("[" + TAG + "::UpdateTranscribeToast] TranscribeToastController already exist!");
                    return;
                }

                // The controller is taken from the new instance so later stops can reach it
                // through this field.
                GameObject go = GameObject.Instantiate(this.transcribeToastPrefab);
                this.transcribeToastController = go.GetComponent<TranscribeToastController>();
            }
            else
            {
                if (this.transcribeToastController == null)
                {
                    Debug.LogError("[" + TAG + "::UpdateTranscribeToast] TranscribeToastController not found!");
                }
                else
                {
                    // On leaving the room the toast is destroyed at once and the reference
                    // cleared, so the next start can create a new one. The ordinary stop path
                    // below only calls StopTranscribe and leaves the field set, so a start that
                    // follows still finds a toast.
                    if(isLeavingRoom == true)
                    {
                        // Instant remove.
                        GameObject.Destroy(transcribeToastController.gameObject);
                        transcribeToastController = null;
                        return;
                    }

                    transcribeToastController.StopTranscribe();
                }
            }
        }

        /// <summary>
        /// The transcribing state is read from CaptionManager rather than from the event. Only
        /// triggeredByLeaveRoom affects behaviour, since it selects immediate toast removal;
        /// triggeredByJoinRoom is only logged.
        /// </summary>
        private void OnTranscribeStateUpdateEvent(CaptionMeetingStateUpdateEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnTranscribeStateUpdateEvent] triggeredByJoinRoom: {inEvent.triggeredByJoinRoom} "
                +$"triggeredByLeaveRoom: {inEvent.triggeredByLeaveRoom}");

            bool isTranscribing = CaptionManager.instance.IsMeeting();
            ShowTranscribeNotification(isTranscribing);
            UpdateTranscribeToast(isTranscribing, inEvent.triggeredByLeaveRoom);
        }

        /// <summary>
        /// Must be paired with StopListeningTalratixEvent, which removes the same five handlers.
        /// The coroutine's callback runs only if the coroutine reaches its end, so it is skipped
        /// for personal offices, missing session data or an unknown meeting token.
        /// </summary>
        void StartListeningTalratixEvent()
        {
            #region TALRATIX Event
            EventBus.StartListeningEvent<TalratixHostControlRequestHostListEvent>(OnTalratixHostControlRequestHostListEvent);
            EventBus.StartListeningEvent<OpenRolesAndPermissionPanelEvent>(OnOpenOrCloseRolesAndPermissionPanelEvent);
            EventBus.StartListeningEvent<OpenOrCloseAssembleGroupPanelEvent>(OnOpenOrCloseAssembleGroupPanelEvent);
            EventBus.StartListeningEvent<TalratixHostControlSessionStartEvent>(OnTalratixHostControlSessionStartEvent);
            EventBus.StartListeningEvent<TalratixHostControlAllSessionEndEvent>(OnTalratixHostControlAllSessionEndEvent);
            #endregion

            StartCoroutine(RetrieveTalratixHostListCoroutine(() =>
            {
                // IsGuest is assigned by the coroutine just before it invokes this callback, so
                // this check sees the freshly computed value.
                if (VRMeetingDataManager.instance.UsersData.Me.IsGuest == true)
                {
                    Debug.Log("[HostControlDevice][OnEnable] User is guest, send a web request to OMC to record");
                    // Records the guest's entry using the current room token; both the result and
                    // any error are only logged.
                    ManagerComponent<VRMeeting.Altatro.TALRATIX.OMC.VRMeetingVFBOMCManager>.Instance.SetGuestEnterSpace(
                       VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token,
                       (inStr) =>
                       {
                           Debug.Log("[HostControlDevice][OnEnable] SetGuestEnterSpace complete : " + inStr);
                       },
                       (inErr) =>
                       {
                           Debug.LogError("[HostControlDevice][OnEnable] SetGuestEnterSpace err : " + inErr.Msg);
                       }
                   );
                   
                }
            }));
            
        }

        void StopListeningTalratixEvent()
        {
            #region TALRATIX Event
            // Passes the same method groups used for subscribing, so each handler added above is
            // the one removed.
            EventBus.StopListeningEvent<TalratixHostControlRequestHostListEvent>(OnTalratixHostControlRequestHostListEvent);
            EventBus.StopListeningEvent<OpenRolesAndPermissionPanelEvent>(OnOpenOrCloseRolesAndPermissionPanelEvent);
            EventBus.StopListeningEvent<OpenOrCloseAssembleGroupPanelEvent>(OnOpenOrCloseAssembleGroupPanelEvent);
            EventBus.StopListeningEvent<TalratixHostControlSessionStartEvent>(OnTalratixHostControlSessionStartEvent);
            EventBus.StopListeningEvent<TalratixHostControlAllSessionEndEvent>(OnTalratixHostControlAllSessionEndEvent);
            #endregion
        }

        /// <summary>
        /// Immediate-mode GUI calls, so they take effect only while Unity is drawing the GUI. The
        /// first button empties guiTag.
        /// </summary>
        void OnSpaceManagementGUIUpdate()
        {
            if (GUILayout.Button("LockFunction"))
            {
                guiTag = string.Empty;
            }
            GUILayout.Label("===========SpaceManagement==============");

            // User setting
            if (GUILayout.Button("Roles&PermissionPanel"))
            {
                EventBus.TriggerEvent(new OpenRolesAndPermissionPanelEvent());
            }

            if (GUILayout.Button("AssembleGroupPanel"))
            {
                EventBus.TriggerEvent(new OpenOrCloseAssembleGroupPanelEvent());
            }

            GUILayout.Label("==================================");

            // Reset Dialog id
            ShowDialogId("HostRemoveAllUsersDialog", "RemoveAllUsers");
            // Each call draws one toggle button for that dialog's don't-show-again flag.
            ShowDialogId("HostRemoveSingleUserDialog", "RemoveSingleUser");
            ShowDialogId("HostStartPrivateTalkDialog", "StartPrivateTalk");
            ShowDialogId("StartTranscribeDialog", "StartTranscribe");

            // Reset PlayerPref
            ResetPlayerPref("MeetingMinutesIntro");
            ResetPlayerPref("SketchfabAgeConfirm");
        }

        /// <summary>
        /// When GetDontShowAgain returns true the button saves false; otherwise the button saves
        /// true. Each press flips the stored flag, and the button label changes on the next GUI
        /// pass. The key returned through out is not used.
        /// </summary>
        private void ShowDialogId(string dialogId, string title)
        {
            var isShow = VRMeetingDialogManager.instance.GetDontShowAgain(dialogId, out string key);
            if (isShow == true)
            {
                if (GUILayout.Button("Uncheck dont-show-again " + title))
                {
                    VRMeetingDialogManager.instance.SaveDontShowAgain(dialogId, false, "DialogOptionOk");
                }
            }
            else
            {
                if (GUILayout.Button("Checked dont-show-again " + title))
                {
                    VRMeetingDialogManager.instance.SaveDontShowAgain(dialogId, true, "DialogOptionOk");
                }
            }
        }

        private void ResetPlayerPref(string key)
        {
            // PlayerPrefs.GetString returns an empty string for a missing key, so keys that were
            // never stored show no button.
            string value = PlayerPrefs.GetString(key);
            if (string.IsNullOrEmpty(value) != true)
            {
                if (GUILayout.Button("Reset PlayerPrefs key " + key))
                {
                    // Writing an empty string rather than deleting the key is enough to hide the
                    // button, because of the non-empty check above.
                    PlayerPrefs.SetString(key, string.Empty);
                }
            }
        }

        /// <summary>
        /// Runs over several frames. It waits for the meeting type lookup, starts one host-owner
        /// request based on that type, fills selfRoleList and IsGuest without waiting for that
        /// request, and then invokes inCb. The requests it starts report completion through
        /// UpdateRequest rather than through this coroutine.
        /// </summary>
        System.Collections.IEnumerator RetrieveTalratixHostListCoroutine(CallbackDefs.VoidDelegate inCb = null)
        {
            // Personal offices and rooms without session data exit here, so no host request is
            // made and inCb is never invoked.
            if (VRMeetingDataManager.instance.SessionData == null ||
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null ||
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice == true
                )
            {
                yield break;
            }
           
            Debug.Log("[HostControlDevice::RetrieveTalratixHostListCoroutine] Wait for RetrievingOrgMeetingTypeByCurrentRoomToken.");
            // Yields one frame per pass and adds that frame's duration, stopping when the lookup
            // finishes or about 3 seconds pass; at 60 fps that is roughly 180 frames. After a
            // timeout it continues anyway, and the lookup below may then return null.
            float tempTimer = 0;
            while (ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.IsRetrievingOrgMeetingTypeByCurrentRoomToken == true
                && tempTimer < 3)
            {
                tempTimer += Time.deltaTime;
                yield return null;
            }

            string token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            VRMeeting.Data.OrgMeetingAndTypeModel meetingData = ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.GetOrgMeetingData(token);

            // This exit also skips inCb and leaves isRetrievingHostInfo unchanged.
            if (meetingData == null)
            {
                Debug.LogError($"[{TAG}::RetrieveTalratixHostList] Could not find OrgMeetingData by token: {token}");
                yield break;
            }

            Debug.Log($"[{TAG}::RetrieveTalratixHostList] CurrentFileRoomData.token: {token} meetingType: {meetingData.orgMeetingType}");

            //get container host
            if (meetingData.orgMeetingType == ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.ORG_MEETING_CONTAINER)
            {
                // The flag is set before the request starts, so UpdateRequest called from any
                // other callback cannot publish before these owners arrive.
                isRetrievingBuildingHost = true;
                ManagerComponent<VRMeeting.Altatro.TALRATIX.OMC.VRMeetingVFBOMCManager>.Instance.GetBuildingInfo(token, (TalratixBuildingInfo buildingInfo) => {
                    OnGetBuildingOwnerComplete(meetingData, buildingInfo);
                }
                , OnGetBuildingOwnerFailed
                );
            }
            //get space host
            else if (meetingData.orgMeetingType == ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.ORG_MEETING_PERSISTENT)
            {
                isRetrievingSpaceHost = true;
                ManagerComponent<VRMeeting.Altatro.TALRATIX.OMC.VRMeetingVFBOMCManager>.Instance.GetSpaceInfo(token, (TalratixSpaceInfo spaceInfo) => {
                    OnGetSpaceOwnerComplete(meetingData, spaceInfo);
                }
                , OnGetSpaceOwnerFailed
                );       
            }
            //retrieve dynamic session info
            else if (meetingData.orgMeetingType == ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.ORG_MEETING_DYNAMIC)
            {
                // The dynamic branch reuses isRetrievingSpaceHost as its pending flag, and
                // OnRetrieveDynamicSessionComplete and OnRetrieveDynamicSessionError clear it.
                isRetrievingSpaceHost = true;
                RetrieveDynamicSessionTimePreiodInputModel inputData = new RetrieveDynamicSessionTimePreiodInputModel();
                // Asks for sessions in a window of 5 minutes either side of now; at 10:00 local
                // time that is 9:55 to 10:05. The callback then keeps only a session that covers
                // the current moment.
                DateTime fromTime = DateTime.Now.AddMinutes(-5);
                DateTime toTime = DateTime.Now.AddMinutes(5);
                inputData.startTimestamp = TimeUtility.DateTimeToTimestamp(fromTime);
                inputData.endTimestamp = TimeUtility.DateTimeToTimestamp(toTime);
                inputData.token = token;

                var inim = new VrMeetingWebServiceHelperForTalratixDynamicSession();
                inim.RetrieveDynamicSessionTimePeriodRequest(inputData, (string sessionDataStr) => {
                    OnRetrieveDynamicSessionComplete(meetingData, sessionDataStr);
                },
                OnRetrieveDynamicSessionError
                );             
            }

            TalratixUserInfo talratixUserInfo = VRMeetingDataManager.instance.UsersData.Me.MyTalratixUserInfo;

            // Copies the local user's roles from the org whose id matches the meeting's org. Roles
            // already in selfRoleList are skipped, and the loop stops at the first matching org.
            if (talratixUserInfo != null && talratixUserInfo.org.Count > 0)
            {
                foreach (TalratixOrgInfoBasic orgInfo in talratixUserInfo.org)
                {
                    if (orgInfo.org_id == meetingData.orgId)
                    {
                        foreach (string role in orgInfo.roles)
                        {
                            if (selfRoleList.Contains(role) != true)
                            {
                                selfRoleList.Add(role);
                                Debug.Log($"[{TAG}::RetrieveTalratixHostList] Self role: {role}");
                            }
                        }
                        break;
                    }
                }
            }

            //check if user is guest
            bool isGuest = false;
            // A container room makes the user a guest when their own building map lacks the room
            // token. A room that belongs to a container checks that container's id instead. Any
            // other room leaves the user as a non-guest. For example, a space with
            // belongToContainer "B" is a guest room when OmcBuildings has no "B" key.
            var checkbuildings = ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.OmcBuildings;
            if (meetingData.orgMeetingType == ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.ORG_MEETING_CONTAINER)
            {
                isGuest = !(checkbuildings.ContainsKey(token));
            }
            else if (string.IsNullOrEmpty(meetingData.belongToContainer) == false)
            {
                isGuest = !(checkbuildings.ContainsKey(meetingData.belongToContainer));
            }

            Debug.Log($"[{TAG}::RetrieveTalratixHostList] isGuest: {isGuest}");

            VRMeetingDataManager.instance.UsersData.Me.IsGuest = isGuest;

            if (isGuest == true)
            {
                // Guests push their local player info to the network layer before the guest event
                // is raised.
                var localPlayerInfo = VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.GetLocalPlayerInfo();
                NetworkManager.instance.SetPlayerInfo(localPlayerInfo);
                EventBus.TriggerEvent(new TalratixHandleGuestToContainerEvent());
            }

            // Cleared here even though the owner or session requests started above may still be
            // pending; those are tracked by the four flags checked in UpdateRequest.
            isRetrievingHostInfo = false;

            inCb?.Invoke();
        }

        /// <summary>
        /// Temporarily swaps the room's authentication code for the meeting's host code, asks for a
        /// single-user lock-to-share for the local user, and then restores the original code. Only
        /// what LockToShareSingleUser reads before it returns sees the host code. An unknown token
        /// returns early and leaves the code untouched.
        /// </summary>
        private void GuestLockToShare()
        {
            string originalCode = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode;
            string meetingToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            VRMeeting.Data.OrgMeetingAndTypeModel meetingData = ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.GetOrgMeetingData(meetingToken);

            if (meetingData == null)
            {
                Debug.LogError($"[{TAG}::GuestLockToShare] Could not find OrgMeetingData by token: {meetingToken}");
                return;
            }

            Debug.Log($"[{TAG}::GuestLockToShare]");

            //use host code to request for getting host permission
            VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode = meetingData.hostCode;
            this.LockToShareSingleUser(VRMeetingDataManager.instance.UsersData.Me.Profile.Id, true);
            VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode = originalCode;

        }

        /// <summary>
        /// The completion gate called by every request callback. It publishes only when no space,
        /// building, session-user or session-host request is pending. It hands over the shared
        /// table and lists themselves, which later callbacks keep adding to.
        /// </summary>
        private void UpdateRequest()
        {
            if (isRetrievingSpaceHost == false &&
                isRetrievingBuildingHost == false &&
                isRetrievingSessionUsers == false &&
                isRetrievingSessionHostInfo == false)
            {
                //trigger an event to tell request completed
                EventBus.TriggerEvent(new TalratixHostControlResponseHostListEvent(talratixHostTable, inviteUserList, selfRoleList));
            }
        }

        //get host via building api
        private void OnGetBuildingOwnerComplete(VRMeeting.Data.OrgMeetingAndTypeModel meetingData, TalratixBuildingInfo buildingInfo)
        {
            // A missing building, building_info or owner list is logged but still clears the flag
            // below, so the completion event is not blocked.
            if (buildingInfo == null || buildingInfo.building_info == null || buildingInfo.building_info.ownerList == null)
            {
                Debug.LogError("[" + TAG + "::OnGetBuildingOwnerComplete] Building owner data is null");
            }
            else
            {
                Debug.Log($"[{TAG}::OnGetBuildingOwnerComplete] Building owner count: {buildingInfo.building_info.ownerList.Count}");

                foreach (TalratixOwnerInfoBasic ownerInfo in buildingInfo.building_info.ownerList)
                {
                    // Owners with an empty account id are skipped, and an id already in the table
                    // is not added twice. This lets building, space and session results merge into
                    // one table.
                    if (string.IsNullOrEmpty(ownerInfo.acc_id) != true &&
                        talratixHostTable.ContainsKey(ownerInfo.acc_id) == false
                        )
                    {
                        Debug.Log("[" + TAG + "::OnGetBuildingOwnerComplete] Add building owner: " + SyncStringUtils.GetHideString(ownerInfo.name, 3));
                        talratixHostTable.Add(ownerInfo.acc_id, ownerInfo);

                        // If the local user is among the owners and is not yet host, they are
                        // promoted using the meeting's host code. On the dynamic-session fallback
                        // path meetingData is the dynamic meeting's data, so its hostCode is the
                        // one used.
                        if (ownerInfo.acc_id == VRMeetingDataManager.instance.UsersData.Me.Profile.Id
                            && VRMeetingDataManager.instance.UsersData.Me.IsHost == false)
                        {

                            AssignSelfToHost(meetingData.hostCode);
                        }
                    }
                }
            }       
            isRetrievingBuildingHost = false;
            UpdateRequest();
        }

        private void OnGetBuildingOwnerFailed(ErrorResponse error)
        {
            // Failure still clears the pending flag so UpdateRequest can publish whatever was
            // gathered.
            Debug.LogError($"[{TAG}::OnGetBuildingOwnerFailed] error Code: {error.Code} Result: {error.Result} Msg: {error.Msg}");
            isRetrievingBuildingHost = false;
            UpdateRequest();
        }

        //get host via space api
        private void OnGetSpaceOwnerComplete(VRMeeting.Data.OrgMeetingAndTypeModel meetingData, TalratixSpaceInfo spaceInfo)
        {
            // Mirrors the building handler, reading the owner list from the space record instead.
            if (spaceInfo == null || spaceInfo.space == null || spaceInfo.space.ownerList == null)
            {
                Debug.LogError("[" + TAG + "::OnGetSpaceOwnerComplete] Space owner data is null");
            }
            else
            {
                Debug.Log($"[{TAG}::OnGetSpaceOwnerComplete] Space owner count: {spaceInfo.space.ownerList.Count}");

                foreach (TalratixOwnerInfoBasic ownerInfo in spaceInfo.space.ownerList)
                {
                    // Applies the same skip rules as building owners: no empty ids and no ids
                    // already in the table.
                    if (string.IsNullOrEmpty(ownerInfo.acc_id) != true &&
                        talratixHostTable.ContainsKey(ownerInfo.acc_id) == false
                        )
                    {
                        Debug.Log("[" + TAG + "::OnGetSpaceOwnerComplete] Add space owner: " + SyncStringUtils.GetHideString(ownerInfo.name, 3));
                        talratixHostTable.Add(ownerInfo.acc_id, ownerInfo);

                        if (ownerInfo.acc_id == VRMeetingDataManager.instance.UsersData.Me.Profile.Id
                            && VRMeetingDataManager.instance.UsersData.Me.IsHost == false)
                        {
                            AssignSelfToHost(meetingData.hostCode);
                        }
                    }
                }

            }       
            isRetrievingSpaceHost = false;
            UpdateRequest();
        }

        private void OnGetSpaceOwnerFailed(ErrorResponse error)
        {
            // Clears the space flag on failure, as the success path does.
            Debug.LogError($"[{TAG}::OnGetSpaceOwnerFailed] error Code: {error.Code} Result: {error.Result} Msg: {error.Msg}");
            isRetrievingSpaceHost = false;
            UpdateRequest();
        }

        //get host via session api
        private void OnRetrieveDynamicSessionComplete(VRMeeting.Data.OrgMeetingAndTypeModel meetingData, string msg)
        {
            // Parses the session list and uses only the first session that is not removed and
            // whose interval contains the current timestamp, including its start but not its end.
            // A session from 100 to 200 matches at 100 but not at 200. With a match it may fetch
            // the creator's info and always fetches the invite list; without one it may fall back
            // to the containing building.
            Debug.Log($"[{TAG}::OnRetrieveDynamicSessionComplete]");
            bool isAnySessionMatched = false;

            DynamicSessionDataArray dynamicSessionDataArray = JsonUtility.FromJson<DynamicSessionDataArray>(msg);

            if (dynamicSessionDataArray != null && dynamicSessionDataArray.sessions != null)
            {
                long curTime = TimeUtility.GetCurTimeStamp();

                //use the list of dynamicSessionData to check 1. time period 2. session host access id
                foreach (DynamicSessionData dynamicSessionData in dynamicSessionDataArray.sessions)
                {
                    if (dynamicSessionData.removed == false &&
                        curTime >= dynamicSessionData.sessionStartTime && curTime < dynamicSessionData.sessionEndTime)
                    {
                        // The creator's details are requested only when they are not already in
                        // the table. The OnGetHostInfoComplete callback adds them to the table,
                        // keeping the session-host flag pending until then.
                        if (string.IsNullOrEmpty(dynamicSessionData.creatorAccountId) != true &&
                            talratixHostTable.ContainsKey(dynamicSessionData.creatorAccountId) == false)
                        {

                            Debug.Log("[" + TAG + "::OnRetrieveDynamicSessionComplete] Add session owner: " + SyncStringUtils.GetHideString(dynamicSessionData.creatorName, 3));
                            isRetrievingSessionHostInfo = true;
                            string[] arr = new string[1];
                            arr[0] = dynamicSessionData.creatorAccountId;
                            ManagerComponent<VRMeeting.Altatro.TALRATIX.OMC.VRMeetingVFBOMCManager>.Instance.GetUserInfoByAccountId(arr, OnGetHostInfoComplete, OnGetHostInfoFailed, false);
    
                            // As with building and space owners, a creator who is the local user
                            // and not yet host is promoted with the meeting's host code.
                            if (dynamicSessionData.creatorAccountId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id
                                && VRMeetingDataManager.instance.UsersData.Me.IsHost == false
                                )
                            {

                                AssignSelfToHost(meetingData.hostCode);
                            }
                        }

                        isAnySessionMatched = true;
                        // Set before the invite request starts, so the UpdateRequest at the end of
                        // this method does not publish before the invite list arrives.
                        isRetrievingSessionUsers = true;

                        //check inviteList
                        RetrieveValidateUserOfDynamicSessionInputModel validateUserInfo = new RetrieveValidateUserOfDynamicSessionInputModel();
                        validateUserInfo.sessionId = dynamicSessionData.id;
                        var inim = new VrMeetingWebServiceHelperForTalratixDynamicSession();
                        inim.RetrieveValidateUserOfDynamicSessionRequest(validateUserInfo, RetrieveValidateUserOfDynamicSessionRequestComplete, RetrieveValidateUserOfDynamicSessionRequestFailed);
                        
                        // Only the first matching session is used.
                        break;
                    }
                }
            }

            // Clears the flag set by the coroutine's dynamic branch.
            isRetrievingSpaceHost = false;

            //if there is no dynamic session match, fallback to belongsToContainer to get host info
            if (isAnySessionMatched == false &&
                string.IsNullOrEmpty(meetingData.belongToContainer) == false
                )
            {
                isRetrievingBuildingHost = true;
                string token = meetingData.belongToContainer;
                ManagerComponent<VRMeeting.Altatro.TALRATIX.OMC.VRMeetingVFBOMCManager>.Instance.GetBuildingInfo(token, (TalratixBuildingInfo buildingInfo) => {
                    OnGetBuildingOwnerComplete(meetingData, buildingInfo);
                }
                , OnGetBuildingOwnerFailed
                );
            }

            // Publishes now only if no follow-up request was started above.
            UpdateRequest();
        }

        private void OnRetrieveDynamicSessionError(string msg)
        {
            Debug.LogError($"[{TAG}::OnRetrieveDynamicSessionError]: {msg}");
            // A session lookup error still clears the flag so the gate can open.
            isRetrievingSpaceHost = false;
            UpdateRequest();
        }

        //get invite list via session and user api
        private void RetrieveValidateUserOfDynamicSessionRequestComplete(string inStr)
        {
            Debug.Log($"[{TAG}::RetrieveValidateUserOfDynamicSessionRequestComplete] {inStr}");

            // The catch covers JSON parsing and any exception while reading validAccounts. Either
            // way the session-user flag is cleared, so the completion event is not held back.
            try
            {
                RetrieveValidateUserOfDynamicSessionResponseModel responseModel = JsonUtility.FromJson<RetrieveValidateUserOfDynamicSessionResponseModel>(inStr);
                List<string> tAccountIds = new List<string>();

                foreach (RetrieveValidateUserOfDynamicSessionResponseValidAccountData tValidAccountData in responseModel.validAccounts)
                {
                    tAccountIds.Add(tValidAccountData.accountId);
                }

                // With no valid accounts the user-info request is skipped and the flag is cleared
                // here instead of in OnGetUserInfoComplete.
                if (tAccountIds.Count > 0)
                {
                    ManagerComponent<VRMeeting.Altatro.TALRATIX.OMC.VRMeetingVFBOMCManager>.Instance.GetUserInfoByAccountId(tAccountIds.ToArray(), OnGetUserInfoComplete, OnGetUserInfoFailed, false);
                }
                else
                {
                    Debug.Log($"[{TAG}::RetrieveValidateUserOfDynamicSessionRequestComplete] No valid account found.");
                    isRetrievingSessionUsers = false;
                    UpdateRequest();
                }
            }
            catch (Exception ex)
            {
                Debug.LogError($"[{TAG}::RetrieveValidateUserOfDynamicSessionRequestComplete] e : {ex.Message}");
                isRetrievingSessionUsers = false;
                UpdateRequest();
            }
        }

        private void RetrieveValidateUserOfDynamicSessionRequestFailed(string inErr)
        {
            Debug.LogError($"[{TAG}::RetrieveValidateUserOfDynamicSessionRequestFailed] inErr : {inErr}");
            // Clears the flag on request failure so the gate is not left waiting.
            isRetrievingSessionUsers = false;
            UpdateRequest();
        }

        private void OnGetUserInfoComplete(VRMeeting.Altatro.TALRATIX.OMC.TalratixUserInfos talratixUserInfos)
        {
            Debug.Log("[" + TAG + "::OnGetUserInfoComplete]");

            // A null result leaves the invite list unchanged, but the flag is still cleared so the
            // gate can open.
            if (talratixUserInfos != null)
            {
                foreach (TalratixUserInfo invitedUser in talratixUserInfos.members)
                {
                    Debug.Log("[" + TAG + "::OnGetUserInfoComplete] Add invited user: " + SyncStringUtils.GetHideString(invitedUser.name, 3));
                    // Appended without checking for entries already in the list.
                    inviteUserList.Add(invitedUser);
                }
            }

            isRetrievingSessionUsers = false;
            UpdateRequest();
        }

        private void OnGetUserInfoFailed(ErrorResponse errorRes)
        {
            Debug.LogError($"[{TAG}::OnGetUserInfoFailed] {errorRes.Msg}");
            isRetrievingSessionUsers = false;
            UpdateRequest();
        }

        //get host info
        private void OnGetHostInfoComplete(VRMeeting.Altatro.TALRATIX.OMC.TalratixUserInfos talratixUserInfos)
        {
            // Converts each returned user into an owner entry with id, name and email, so session
            // creators sit in the same table as building and space owners. Dictionary.Add throws
            // if the id is already present; the request was issued only for a creator id that was
            // absent from the table at that moment.
            Debug.Log("[" + TAG + "::OnGetHostInfoComplete]");

            if (talratixUserInfos != null)
            {
                foreach (TalratixUserInfo hostInfo in talratixUserInfos.members)
                {
                    Debug.Log("[" + TAG + "::OnGetHostInfoComplete] Add host : " + SyncStringUtils.GetHideString(hostInfo.name, 3));

                    TalratixOwnerInfoBasic ownerInfo = new TalratixOwnerInfoBasic();
                    ownerInfo.acc_id = hostInfo.acc_id;
                    ownerInfo.name = hostInfo.name;
                    ownerInfo.email = hostInfo.email;

                    talratixHostTable.Add(ownerInfo.acc_id, ownerInfo);
                }
            }

            // Cleared after every member has been added, so the published table includes them.
            isRetrievingSessionHostInfo = false;
            UpdateRequest();
        }

        private void OnGetHostInfoFailed(ErrorResponse errorRes)
        {
            // Clears the session-host flag on failure so the remaining requests can still complete
            // the gate.
            Debug.LogError($"[{TAG}::OnGetHostInfoFailed] {errorRes.Msg}");
            isRetrievingSessionHostInfo = false;
            UpdateRequest();
        }

    }
}
