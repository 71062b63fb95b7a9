/*
 * Handles host-control events for a meeting session and sends the matching web requests. Event
 * handlers open or close the roles-and-permissions and assemble-group panels. On session start or
 * end they start coroutines that reset talratixHostTable and inviteUserList and fetch host and
 * invited-user data again. The isRetrieving flags shared with the rest of the class make a start
 * or end event be dropped while an earlier fetch is still pending. Each request method reads the
 * file room token from VRMeetingDataManager session data, and some also read the meeting room
 * authentication code; it fills an input model (all but the table request add the full version
 * string) and hands it to a new web service helper with the caller's callbacks. When the session
 * data is missing, each returns without invoking either callback.
 */
using Cysharp.Threading.Tasks;
using BRARIBEX.UnityPlugin.VRModuleManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.Events;
using VRMeeting.Events.AssembleGroup;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.Multiplayer.HeadReset;
using VRMeeting.Events.Multiplayer.HostControl;
using VRMeeting.Events.Multiplayer.PointAndTeleport;
using VRMeeting.FileRoom;
using VRMeeting.FileRoom.Altatro;
using VRMeeting.HostControl;
using VRMeeting.HostControl.UI;
using VRMeeting.Language;
using VRMeeting.MeetingRoom;
using VRMeeting.PointAndTeleport.Pentelut;
using VRMeeting.Table;
using VRMeeting.Users;
using VRMeeting.Altatro.TALRATIX.NNC;
using VRMeeting.Altatro.TALRATIX.NNC.ScriptableObjects;
using VRMeeting.Altatro.TALRATIX.OMC;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.VOIP;


namespace VRMeeting.HostControl
{
    public partial class HostControlDevice : MonoBehaviour {

        /// <summary>
        /// Only logs the four retrieval flags and then defers to UpdateRequest. No flag is read for
        /// a decision or changed in this handler, so anything that follows from the event is left
        /// to UpdateRequest.
        /// </summary>
        private void OnTalratixHostControlRequestHostListEvent(TalratixHostControlRequestHostListEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnTalratixHostControlRequestHostListEvent] isRetrievingSpaceHost: {isRetrievingSpaceHost} " +
                                                                    $"isRetrievingBuildingHost: {isRetrievingBuildingHost} " +
                                                                    $"isRetrievingSessionUsers: {isRetrievingSessionUsers} " +
                                                                    $"isRetrievingSessionHostInfo: {isRetrievingSessionHostInfo}");
            UpdateRequest();
        }

        /// <summary>
        /// One event toggles the panel. With no tracked controller, a new panel is instantiated
        /// from rolesAndPermissionPanelPrefab and its root controller is kept. With one tracked,
        /// that controller is told to close and the reference is dropped, so the next event opens a
        /// fresh instance. Unity's overloaded == also reports a destroyed controller as null, so if
        /// the panel was destroyed by other means, the next event instantiates a new one instead of
        /// closing.
        /// </summary>
        private void OnOpenOrCloseRolesAndPermissionPanelEvent(OpenRolesAndPermissionPanelEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnOpenOrCloseRolesAndPermissionPanelEvent] rolesAndPermissionsPanelController is null: {(rolesAndPermissionsPanelController == null)}");
            if (rolesAndPermissionsPanelController == null)
            {
                var rolesAndPermissionPanelGO = Instantiate(rolesAndPermissionPanelPrefab);
                rolesAndPermissionsPanelController = rolesAndPermissionPanelGO.GetComponent<RolesAndPermissionsPanelController>();
            }
            else 
            {
                rolesAndPermissionsPanelController.OnCloseBtnClick();
                rolesAndPermissionsPanelController = null;
            }
        }

        /// <summary>
        /// Same toggle as the roles panel: the first event instantiates assembleGroupPanelPrefab
        /// and keeps its AssembleGroupPanelController, and the next event closes that controller
        /// and clears the field so a later event builds a new panel.
        /// </summary>
        private void OnOpenOrCloseAssembleGroupPanelEvent(OpenOrCloseAssembleGroupPanelEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnOpenOrCloseAssembleGroupPanelEvent] assembleGroupPanelController is null: {(assembleGroupPanelController == null)}");
            if (assembleGroupPanelController == null)
            {
                var assembleGroupPanelGO = Instantiate(assembleGroupPanelPrefab);
                assembleGroupPanelController = assembleGroupPanelGO.GetComponent<AssembleGroup.UI.AssembleGroupPanelController>();
            }
            else
            {
                assembleGroupPanelController.OnCloseBtnClick();
                assembleGroupPanelController = null;
            }
        }

        /// <summary>
        /// ProcessSessionStart never yields a value, only yield break, so Unity runs its whole body
        /// inside this StartCoroutine call before this handler returns.
        /// </summary>
        private void OnTalratixHostControlSessionStartEvent(TalratixHostControlSessionStartEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnTalratixHostControlSessionStartEvent] sessionId : {inEvent.id}");

            StartCoroutine(ProcessSessionStart(inEvent));
        }

        /// <summary>
        /// Reconciles the local user's co-host role with the session creator. It then fetches the
        /// creator's profile for talratixHostTable and the session's validated users for
        /// inviteUserList. Both fetches complete through callbacks, so their results arrive later,
        /// and the flags set below mark them pending until then.
        /// </summary>
        private IEnumerator ProcessSessionStart(TalratixHostControlSessionStartEvent inEvent)
        {
            Debug.Log($"[{TAG}::ProcessSessionStart]");

            // A start event that arrives while any of these four fetches is pending is dropped,
            // not queued. No role event is raised and the lists keep whatever the earlier fetch
            // fills in.
            if (isRetrievingHostInfo ||
                isRetrievingSpaceHost ||
                isRetrievingSessionUsers ||
                isRetrievingSessionHostInfo)
            {
                Debug.Log($"[{TAG}::ProcessSessionStart] Skip if is retrieving data. isRetrievingHostInfo: {isRetrievingHostInfo} " +
                                                                               $"isRetrievingSpaceHost: {isRetrievingSpaceHost} " +
                                                                               $"isRetrievingSessionUsers: {isRetrievingSessionUsers} " +
                                                                               $"isRetrievingSessionHostInfo: {isRetrievingSessionHostInfo}");
                yield break;
            }

            // Example: creatorId "u1" with my id "u1" and not host raises the be-assigned event
            // with the event's hostCode. My id "u2" while host raises be-unassigned, passing the
            // creator id "u1". My id "u1" while already host, or "u2" while not host, raises
            // neither.
            User me = VRMeetingDataManager.instance.UsersData.Me;
            if (inEvent.creatorId == me.Profile.Id && !me.IsHost)
            {
                // trigger VRMeetingMultiplayerHostControlBeAssignedCoHostEvent
                CommonComponent.EventBus.TriggerEvent(new VRMeetingMultiplayerHostControlBeAssignedCoHostEvent(inEvent.creatorId, inEvent.hostCode));
            }
            else if (me.IsHost && inEvent.creatorId != me.Profile.Id)
            {
                CommonComponent.EventBus.TriggerEvent(new VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent(inEvent.creatorId));
            }

            // The table is emptied before the creator lookup so no entry from before this event
            // survives it. The flag is raised before the request so a start or end event arriving
            // while the lookup is outstanding is skipped by the guard above.
            talratixHostTable.Clear();
            isRetrievingSessionHostInfo = true;
            // The account lookup takes an array, so the single creator id is wrapped in a
            // one-element array; results go to OnGetHostInfoComplete or OnGetHostInfoFailed.
            string[] creatorIdArray = new string[] { inEvent.creatorId };
            CommonComponent.ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetUserInfoByAccountId(creatorIdArray, OnGetHostInfoComplete, OnGetHostInfoFailed, false);

            // The session-user fetch runs alongside the creator lookup rather than after it.
            // inviteUserList is cleared before the request so its completion callback starts from
            // an empty list, and the request is keyed by the event's session id.
            isRetrievingSessionUsers = true;
            inviteUserList.Clear();
            RetrieveValidateUserOfDynamicSessionInputModel data = new RetrieveValidateUserOfDynamicSessionInputModel();
            data.sessionId = inEvent.id;
            VrMeetingWebServiceHelperForTalratixDynamicSession helper = new VrMeetingWebServiceHelperForTalratixDynamicSession();
            // The helper is created per call and not stored, so nothing in this class can cancel
            // the request once it is sent.
            helper.RetrieveValidateUserOfDynamicSessionRequest(data,
                RetrieveValidateUserOfDynamicSessionRequestComplete,
                RetrieveValidateUserOfDynamicSessionRequestFailed);
        }

        /// <summary>
        /// Making the data unavailable
        /// </summary>
        private void OnTalratixHostControlAllSessionEndEvent(TalratixHostControlAllSessionEndEvent inEvent)
        {
            // As with session start, the coroutine body runs to completion within StartCoroutine,
            // since it never yields a value.
            Debug.Log($"[{TAG}::OnTalratixHostControlAllSessionEndEvent]");

            StartCoroutine(ProcessAllSessionEnd());
        }

        /// <summary>
        /// When every session ends, the host list is rebuilt from the building owner data. The org
        /// meeting record is looked up by the file room token and both lists are cleared. If the
        /// meeting belongs to a container, that building's info is fetched and handed to
        /// OnGetBuildingOwnerComplete.
        /// </summary>
        private IEnumerator ProcessAllSessionEnd()
        {
            Debug.Log($"[{TAG}::ProcessAllSessionEnd]");

            // Same guard as session start: a pending fetch causes this end event to be ignored,
            // leaving both lists untouched.
            if (isRetrievingHostInfo ||
                isRetrievingSpaceHost ||
                isRetrievingSessionUsers ||
                isRetrievingSessionHostInfo)
            {
                Debug.Log($"[{TAG}::ProcessAllSessionEnd] Skip if is retrieving data. isRetrievingHostInfo: {isRetrievingHostInfo} " +
                                                                               $"isRetrievingSpaceHost: {isRetrievingSpaceHost} " +
                                                                               $"isRetrievingSessionUsers: {isRetrievingSessionUsers} " +
                                                                               $"isRetrievingSessionHostInfo: {isRetrievingSessionHostInfo}");
                yield break;
            }

            // Get user data 
            string token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            // A null record stops here before anything is cleared, so the previous session's host
            // and invite lists stay as they were.
            OrgMeetingAndTypeModel meetingData = CommonComponent.ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.GetOrgMeetingData(token);
            if (meetingData == null)
            {
                Debug.LogError($"[{TAG}::ProcessAllSessionEnd] Could not find OrgMeetingData by token: {token}");
                yield break;
            }

            // Cleared only after the meeting record is found. From here on, both lists stay empty
            // unless the building lookup below succeeds and its callbacks refill them.
            talratixHostTable.Clear();
            inviteUserList.Clear();

            // With a null or empty belongToContainer no building request is made. The lists then
            // remain empty and isRetrievingBuildingHost is left as it was.
            if (!string.IsNullOrEmpty(meetingData.belongToContainer))
            {
                isRetrievingBuildingHost = true;
                string buildingId = meetingData.belongToContainer;
                CommonComponent.ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetBuildingInfo(buildingId, buildingInfo =>
                {
                    OnGetBuildingOwnerComplete(meetingData, buildingInfo);

                    var me = VRMeetingDataManager.instance.UsersData.Me;
                    if (me.IsHost &&
                    !talratixHostTable.ContainsKey(me.Profile.Id))
                    {
                        CommonComponent.EventBus.TriggerEvent(new VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent(me.Profile.Id));
                    }
                },
                OnGetBuildingOwnerFailed);
            }
        }

        /// <summary>
        /// Fetches table state for the current file room by its token and passes inCb straight to
        /// the helper, so the result arrives only through that callback. Without session or file
        /// room data it logs an error and inCb is never called, so callers get no reply in that
        /// case.
        /// </summary>
        private void GetTableStatusFromServer(TableRequestCallbackDef.GetTablesDataCallback inCb)
        {
            Debug.Log($"[{TAG}::GetTableStatusFromServer]");

            if (VRMeetingDataManager.instance.SessionData != null &&
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
            {
                VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
                GetMeetingTablesInputModel data = new GetMeetingTablesInputModel();
                data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                helper.GetTablesDataRequest(data, inCb);
            }
            else 
            {
                Debug.LogError($"[{TAG}::GetTableStatusFromServer] No current room session data");
            }
        }

        #region ============================= HOST CONTROL  ============================

        /// <summary>
        /// Requests the stored host control state for this file room. Only the token and version
        /// are sent, so unlike the set requests it does not need meeting room data. When session or
        /// file room data is missing it returns without a log line after Enter, and neither
        /// callback runs.
        /// </summary>
        private void GetHostControlStatusData(CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[" + TAG + "::GetHostControlStatusData][Enter]");
            if (VRMeetingDataManager.instance.SessionData == null || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;

            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            GetHostControlInputModel data = new GetHostControlInputModel();
            data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            data.version = Version.GetFullVersion();
            helper.GetHostControlDataRequest(data, inCb, inErrCb);
            Debug.Log("[" + TAG + "::GetHostControlStatusData][Leave]");
        }

        /// <summary>
        /// Stores host control state on the server. inData is serialized with JsonUtility.ToJson
        /// and sent as the data string, and the meeting room authentication code is sent as
        /// hostCode. Reading that code is why meeting room data is required alongside the file room
        /// token. JsonUtility writes only the fields it can serialize, so any other members of
        /// inData are not sent.
        /// </summary>
        private void SetHostControlStatusData(HostControlStatusData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[" + TAG + "::SetHostControlStatusData][Enter]");
            if (VRMeetingDataManager.instance.SessionData == null ||
                VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData == null ||
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;

            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            SetHostControlInputModel data = new SetHostControlInputModel();
            data.hostCode = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode;
            data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            data.version = Version.GetFullVersion();
            data.data = JsonUtility.ToJson(inData);
            helper.SetHostControlDataRequest(data, inCb, inErrCb);
            Debug.Log("[" + TAG + "::SetHostControlStatusData][Leave]");
        }

        /// <summary>
        /// Mutes or unmutes the listed users. The mute flag travels in the shared isLock field, and
        /// the user id array is assigned to slaveUserIds as given. The loop only logs each id, and
        /// its null check lets a null array still reach the request. The lock requests below follow
        /// the same guard and model and differ only in which helper endpoint receives it.
        /// </summary>
        private void SetHostControlIndividualUserMuteRequest(string[] inUserId, bool inMute, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[" + TAG + "::SetHostControlIndividualUserMuteRequest][Enter] inMute : " + inMute);
            if (VRMeetingDataManager.instance.SessionData == null ||
                VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData == null ||
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;

            if (inUserId != null)
            {
                for (int i = 0; i < inUserId.Length; i++)
                {
                    Debug.Log("[" + TAG + "::SetHostControlIndividualUserMuteRequest] user : " + inUserId[i]);
                }
            }
            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            SetHostControlIndividualInputModel data = new SetHostControlIndividualInputModel();
            data.slaveUserIds = inUserId;
            data.hostCode = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode;
            data.isLock = inMute;
            data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            data.version = Version.GetFullVersion();
            helper.SetHostControlIndividualUserMute(data, inCb, inErrCb);
            Debug.Log("[" + TAG + "::SetHostControlIndividualUserMuteRequest][Leave]");
        }

        /// <summary>
        /// Teleport lock: isLock carries inLockTeleport, and the model goes to
        /// SetHostControlIndividualUserLockTeleport.
        /// </summary>
        private void SetHostControlIndividualUserLockTeleportRequest(string[] inUserId, bool inLockTeleport, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[" + TAG + "::SetHostControlIndividualUserLockTeleportRequest][Enter] inLockTeleport : " + inLockTeleport);
            if (VRMeetingDataManager.instance.SessionData == null ||
                VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData == null ||
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;

            if (inUserId != null)
            {
                for (int i = 0; i < inUserId.Length; i++)
                {
                    Debug.Log("[" + TAG + "::SetHostControlIndividualUserLockTeleportRequest] user : " + inUserId[i]);
                }
            }
            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            SetHostControlIndividualInputModel data = new SetHostControlIndividualInputModel();
            data.slaveUserIds = inUserId;
            data.hostCode = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode;
            data.isLock = inLockTeleport;
            data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            data.version = Version.GetFullVersion();
            helper.SetHostControlIndividualUserLockTeleport(data, inCb, inErrCb);
            Debug.Log("[" + TAG + "::SetHostControlIndividualUserLockTeleportRequest][Leave]");
        }

        /// <summary>
        /// Share lock: same guards and model, with isLock set from inLockShare and sent to
        /// SetHostControlIndividualUserLockShare.
        /// </summary>
        private void SetHostControlIndividualUserLockShareRequest(string[] inUserId, bool inLockShare, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[" + TAG + "::SetHostControlIndividualUserLockShareRequest][Enter] inLockShare : " + inLockShare);
            if (VRMeetingDataManager.instance.SessionData == null ||
                VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData == null ||
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;

            if (inUserId != null)
            {
                for (int i = 0; i < inUserId.Length; i++)
                {
                    Debug.Log("[" + TAG + "::SetHostControlIndividualUserLockShareRequest] user : " + inUserId[i]);
                }
            }
            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            SetHostControlIndividualInputModel data = new SetHostControlIndividualInputModel();
            data.slaveUserIds = inUserId;
            data.hostCode = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode;
            data.isLock = inLockShare;
            data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            data.version = Version.GetFullVersion();
            helper.SetHostControlIndividualUserLockShare(data, inCb, inErrCb);
            Debug.Log("[" + TAG + "::SetHostControlIndividualUserLockShareRequest][Leave]");
        }

        /// <summary>
        /// Seat lock goes to SetHostControlIndividualUserLockToSeat. The host code comes from the
        /// meeting room, so a missing meeting room stops the call before any user id is logged.
        /// </summary>
        private void SetHostControlIndividualUserLockToSeatRequest(string[] inUserId, bool inLockToSeat, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[" + TAG + "::SetHostControlIndividualUserLockToSeatRequest][Enter] inLockToSeat : " + inLockToSeat);
            if (VRMeetingDataManager.instance.SessionData == null ||
                VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData == null ||
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;

            if (inUserId != null)
            {
                for (int i = 0; i < inUserId.Length; i++)
                {
                    Debug.Log("[" + TAG + "::SetHostControlIndividualUserLockToSeatRequest] user : " + inUserId[i]);
                }
            }
            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            SetHostControlIndividualInputModel data = new SetHostControlIndividualInputModel();
            data.slaveUserIds = inUserId;
            data.hostCode = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode;
            data.isLock = inLockToSeat;
            data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            data.version = Version.GetFullVersion();
            helper.SetHostControlIndividualUserLockToSeat(data, inCb, inErrCb);
            Debug.Log("[" + TAG + "::SetHostControlIndividualUserLockToSeatRequest][Leave]");
        }

        /// <summary>
        /// Snapshot lock uses the same model, with isLock set from inLockSnapshot and sent to
        /// SetHostControlIndividualUserLockSnapshot.
        /// </summary>
        private void SetHostControlIndividualUserLockSnapshotRequest(string[] inUserId, bool inLockSnapshot, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[" + TAG + "::SetHostControlIndividualUserLockSnapshotRequest][Enter] inLockSnapshot : " + inLockSnapshot);
            if (VRMeetingDataManager.instance.SessionData == null ||
                VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData == null ||
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;

            if (inUserId != null)
            {
                for (int i = 0; i < inUserId.Length; i++)
                {
                    Debug.Log("[" + TAG + "::SetHostControlIndividualUserLockSnapshotRequest] user : " + inUserId[i]);
                }
            }
            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            SetHostControlIndividualInputModel data = new SetHostControlIndividualInputModel();
            data.slaveUserIds = inUserId;
            data.hostCode = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode;
            data.isLock = inLockSnapshot;
            data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            data.version = Version.GetFullVersion();
            helper.SetHostControlIndividualUserLockSnapshot(data, inCb, inErrCb);
            Debug.Log("[" + TAG + "::SetHostControlIndividualUserLockSnapshotRequest][Leave]");
        }

        /// <summary>
        /// The drawing flag is sent to the drawing pen endpoint,
        /// SetHostControlIndividualUserLockDrawingPen.
        /// </summary>
        private void SetHostControlIndividualUserLockDrawingRequest(string[] inUserId, bool inLockDrawing, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[" + TAG + "::SetHostControlIndividualUserLockDrawingRequest][Enter] inLockDrawing : " + inLockDrawing);
            if (VRMeetingDataManager.instance.SessionData == null ||
                VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData == null ||
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;

            if (inUserId != null)
            {
                for (int i = 0; i < inUserId.Length; i++)
                {
                    Debug.Log("[" + TAG + "::SetHostControlIndividualUserLockDrawingRequest] user : " + inUserId[i]);
                }
            }
            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            SetHostControlIndividualInputModel data = new SetHostControlIndividualInputModel();
            data.slaveUserIds = inUserId;
            data.hostCode = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode;
            data.isLock = inLockDrawing;
            data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            data.version = Version.GetFullVersion();
            helper.SetHostControlIndividualUserLockDrawingPen(data, inCb, inErrCb);
            Debug.Log("[" + TAG + "::SetHostControlIndividualUserLockDrawingRequest][Leave]");
        }

        /// <summary>
        /// The laser flag is sent to the laser pen endpoint,
        /// SetHostControlIndividualUserLockLaserPen.
        /// </summary>
        private void SetHostControlIndividualUserLockLaserRequest(string[] inUserId, bool inLockLaser, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[" + TAG + "::SetHostControlIndividualUserLockLaserRequest][Enter] inLockLaser : " + inLockLaser);
            if (VRMeetingDataManager.instance.SessionData == null ||
                VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData == null ||
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;

            if (inUserId != null)
            {
                for (int i = 0; i < inUserId.Length; i++)
                {
                    Debug.Log("[" + TAG + "::SetHostControlIndividualUserLockLaserRequest] user : " + inUserId[i]);
                }
            }
            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            SetHostControlIndividualInputModel data = new SetHostControlIndividualInputModel();
            data.slaveUserIds = inUserId;
            data.hostCode = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode;
            data.isLock = inLockLaser;
            data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            data.version = Version.GetFullVersion();
            helper.SetHostControlIndividualUserLockLaserPen(data, inCb, inErrCb);
            Debug.Log("[" + TAG + "::SetHostControlIndividualUserLockLaserRequest][Leave]");
        }

        /// <summary>
        /// The team note flag is sent to the annotation endpoint,
        /// SetHostControlIndividualUserLockAnnotation, not to an endpoint named for team notes.
        /// </summary>
        private void SetHostControlIndividualUserLockTeamNoteRequest(string[] inUserId, bool inLockTeamNote, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[" + TAG + "::SetHostControlIndividualUserLockTeamNoteRequest][Enter] inLockTeamNote : " + inLockTeamNote);
            if (VRMeetingDataManager.instance.SessionData == null ||
                VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData == null ||
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;

            if (inUserId != null)
            {
                for (int i = 0; i < inUserId.Length; i++)
                {
                    Debug.Log("[" + TAG + "::SetHostControlIndividualUserLockTeamNoteRequest] user : " + inUserId[i]);
                }
            }
            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            SetHostControlIndividualInputModel data = new SetHostControlIndividualInputModel();
            data.slaveUserIds = inUserId;
            data.hostCode = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode;
            data.isLock = inLockTeamNote;
            data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            data.version = Version.GetFullVersion();
            helper.SetHostControlIndividualUserLockAnnotation(data, inCb, inErrCb);
            Debug.Log("[" + TAG + "::SetHostControlIndividualUserLockTeamNoteRequest][Leave]");
        }

        /// <summary>
        /// Emoji lock: isLock carries inLockEmoji, and the model goes to
        /// SetHostControlIndividualUserLockEmoji.
        /// </summary>
        private void SetHostControlIndividualUserLockEmojiRequest(string[] inUserId, bool inLockEmoji, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[" + TAG + "::SetHostControlIndividualUserLockEmojiRequest][Enter] inLockEmoji : " + inLockEmoji);
            if (VRMeetingDataManager.instance.SessionData == null ||
                VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData == null ||
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;

            if (inUserId != null)
            {
                for (int i = 0; i < inUserId.Length; i++)
                {
                    Debug.Log("[" + TAG + "::SetHostControlIndividualUserLockEmojiRequest] user : " + inUserId[i]);
                }
            }
            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            SetHostControlIndividualInputModel data = new SetHostControlIndividualInputModel();
            data.slaveUserIds = inUserId;
            data.hostCode = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode;
            data.isLock = inLockEmoji;
            data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            data.version = Version.GetFullVersion();
            helper.SetHostControlIndividualUserLockEmoji(data, inCb, inErrCb);
            Debug.Log("[" + TAG + "::SetHostControlIndividualUserLockEmojiRequest][Leave]");
        }

        /// <summary>
        /// Reads the lock state of the listed users. No host code is sent, so only session and file
        /// room data are required. It uses GetHostControleIndividualInputModel, a different model
        /// from the one the set requests fill.
        /// </summary>
        private void GetHostControlIndividualUserLockStatusRequest(string[] inUserId, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[" + TAG + "::GetHostControlIndividualUserLockStatusRequest][Enter]");
            if (VRMeetingDataManager.instance.SessionData == null ||
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;

            if (inUserId != null)
            {
                for (int i = 0; i < inUserId.Length; i++)
                {
                    Debug.Log("[" + TAG + "::GetHostControlIndividualUserLockStatusRequest] user : " + inUserId[i]);
                }
            }
            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            GetHostControleIndividualInputModel data = new GetHostControleIndividualInputModel();
            data.slaveUserIds = inUserId;
            data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            data.version = Version.GetFullVersion();
            helper.GetHostControlIndividualUserLockStatus(data, inCb, inErrCb);
            Debug.Log("[" + TAG + "::GetHostControlIndividualUserLockStatusRequest][Leave]");
        }

        /// <summary>
        /// Clears the stored host control state using the same model as SetHostControlStatusData,
        /// but with data set to null and sent to the clear endpoint. The log comes after the guard,
        /// so a skipped call leaves no log line.
        /// </summary>
        private void SendClearHostControlStatusDataRequest(CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            if (VRMeetingDataManager.instance.SessionData == null ||
                VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData == null ||
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;
            Debug.Log("[" + TAG + "::SendClearHostControlStatusDataRequest]");
            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            SetHostControlInputModel data = new SetHostControlInputModel();
            data.hostCode = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode;
            data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            data.version = Version.GetFullVersion();
            data.data = null;
            helper.ClearHostControlDataRequest(data, inCb, inErrCb);
        }

        /// <summary>
        /// Asks the server whether hostCode is valid for this file room. The code comes from the
        /// caller, not from meeting room data, so only session and file room data are checked
        /// before the request is sent.
        /// </summary>
        private void CheckHostCodeRequest(string hostCode, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[" + TAG + "::CheckHostCodeRequest][Start] hostCode : " + hostCode);
            if (VRMeetingDataManager.instance.SessionData == null ||
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;

            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            CheckHostCodeModel data = new CheckHostCodeModel();
            data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            data.version = Version.GetFullVersion();
            data.hostCode = hostCode;
            helper.CheckHostCodeValidRequest(data, inCb, inErrCb);
            Debug.Log("[" + TAG + "::CheckHostCodeRequest][Leave]");
        }
        #endregion
    }
}
