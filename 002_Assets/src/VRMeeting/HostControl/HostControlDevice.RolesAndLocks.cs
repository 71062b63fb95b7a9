/*
 * Keeps the user's host role and the room's locks in step with the web service and the room's
 * messages, driven entirely by event-bus handlers registered while the component is enabled. Host
 * changes come from co-host messages or a checked host code and set the host flags and host code
 * in VRMeetingDataManager; a host's lock requests go to the web service, and on success the locks
 * are read again here and every other member is told to read them too. Each read fetches the
 * room-wide status first, then every member's own locks, and raises a lock event only for the
 * user's locks whose effective value changed. statusData and selfLockStatus carry that state
 * between reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonComponent;
using UnityEngine;
using VRMeeting.Altatro.TALRATIX.Events;
using VRMeeting.Altatro.TALRATIX.OMC;
using VRMeeting.Data;
using VRMeeting.Events.Caption;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.Multiplayer.HostControl;
using VRMeeting.HostControl.UI;
using VRMeeting.Multiplayer;
using VRMeeting.Users;

namespace VRMeeting.HostControl
{
    /// <summary>
    /// The room's host control. Who hosts the room (its owners, a dynamic session's creator), who is invited and the
    /// user's own roles (TalratixHostControlResponseHostListEvent); an owner becomes host with the room's host code, a
    /// user from outside the room's building a guest. A host's locks (the UI's HostControlUiTrigger* events) go to the web
    /// service with the host code; each member reads the room's and its own locks from there when it enters and when a
    /// host changed them (a room message), and raises the lock events of those that changed. The roles-and-permissions
    /// and assemble-group panels, the transcription notice and a debug GUI.
    /// </summary>
    public partial class HostControlDevice : MonoBehaviour
    {
        private const string TAG = "HostControlDevice";
        private const string SpaceManagementGuiTag = "SpaceManagement";

        [SerializeField]
        private GameObject transcribeToastPrefab;

        [SerializeField]
        private GameObject rolesAndPermissionPanelPrefab;

        [SerializeField]
        private GameObject assembleGroupPanelPrefab;

        private TranscribeToastController transcribeToastController;
        private RolesAndPermissionsPanelController rolesAndPermissionsPanelController;
        private AssembleGroup.UI.AssembleGroupPanelController assembleGroupPanelController;

        private readonly Dictionary<string, TalratixOwnerInfoBasic> talratixHostTable = new Dictionary<string, TalratixOwnerInfoBasic>();
        private readonly List<TalratixUserInfoBasic> inviteUserList = new List<TalratixUserInfoBasic>();
        private readonly List<string> selfRoleList = new List<string>();

        private bool isRetrievingHostInfo = true;
        private bool isRetrievingBuildingHost;
        private bool isRetrievingSpaceHost;
        private bool isRetrievingSessionUsers;
        private bool isRetrievingSessionHostInfo;

        private string guiTag = string.Empty;

        // The locks a host set for the whole room, and the user's own locks as last raised.
        private HostControlStatusData statusData = new HostControlStatusData();
        /// <summary>
        /// Holds the effective locks as last reported through the lock events, so each new read
        /// compares against it and raises an event only for a lock whose value actually changed.
        /// </summary>
        private readonly HostControlStatusData selfLockStatus = new HostControlStatusData();

        /// <summary>
        /// Every command except None, in declaration order: the nine from Mute to LockEmoji. A new
        /// enum value joins the lock loops automatically, but SetLock and
        /// TriggerBeRequestedToLockEvent each need a case for it, or it is skipped there without a
        /// request or an event.
        /// </summary>
        private static readonly HostControlCommand[] LockCommands = ((HostControlCommand[])Enum.GetValues(typeof(HostControlCommand))).Where(c => c != HostControlCommand.None).ToArray();

        /// <summary>
        /// The handlers below are only reachable while subscribed here; each subscription has a
        /// matching unsubscription in OnDisable, so a disabled component gets no more callbacks.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<CaptionMeetingStateUpdateEvent>(OnTranscribeStateUpdateEvent);
            EventBus.StartListeningEvent<TalratixHandleGuestToContainerEvent>(OnTalratixHandleGuestToContainerEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerHostControlBeAssignedCoHostEvent>(OnBeAssignedCoHostEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent>(OnBeUnAssignedCoHostEvent);
            EventBus.StartListeningEvent<HostControlUiTriggerAssignCoHostSingleUserEvent>(OnHostControlUiTriggerAssignCoHostSingleUserEvent);
            EventBus.StartListeningEvent<HostControlUiTriggerUnAssignCoHostSingleUserEvent>(OnHostControlUiTriggerUnAssignCoHostSingleUserEvent);
            EventBus.StartListeningEvent<HostControlUiTriggerLockEvent>(OnHostControlUiTriggerLockEvent);
            EventBus.StartListeningEvent<HostControlUiTriggerLockShareSingleUserEvent>(OnHostControlUiTriggerLockShareSingleUserEvent);
            EventBus.StartListeningEvent<HostControlUiTriggerLockRoomAllEvent>(OnHostControlUiTriggerLockRoomAllEvent);
            EventBus.StartListeningEvent<HostControlRetrieveIndUserDataEvent>(OnHostControlRetrieveIndUserDataEvent);
            EventBus.StartListeningEvent<HostControlUiRequestShareStatusEvent>(OnHostControlUiRequestShareStatusEvent);
            EventBus.StartListeningEvent<NORVATECHostControlCheckHostCodeEvent>(OnNORVATECHostControlCheckHostCodeEvent);
            StartListeningTalratixEvent();

            // Reads the locks as soon as the component is enabled, so a user entering a room picks
            // up locks that were set before they arrived; the handler ignores its argument, so
            // null is fine.
            OnHostControlRetrieveIndUserDataEvent(null);
        }

        private void OnDisable()
        {
            // The Talratix listeners go first here, mirroring OnEnable where they were added last.
            StopListeningTalratixEvent();
            EventBus.StopListeningEvent<CaptionMeetingStateUpdateEvent>(OnTranscribeStateUpdateEvent);
            EventBus.StopListeningEvent<TalratixHandleGuestToContainerEvent>(OnTalratixHandleGuestToContainerEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerHostControlBeAssignedCoHostEvent>(OnBeAssignedCoHostEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent>(OnBeUnAssignedCoHostEvent);
            EventBus.StopListeningEvent<HostControlUiTriggerAssignCoHostSingleUserEvent>(OnHostControlUiTriggerAssignCoHostSingleUserEvent);
            EventBus.StopListeningEvent<HostControlUiTriggerUnAssignCoHostSingleUserEvent>(OnHostControlUiTriggerUnAssignCoHostSingleUserEvent);
            EventBus.StopListeningEvent<HostControlUiTriggerLockEvent>(OnHostControlUiTriggerLockEvent);
            EventBus.StopListeningEvent<HostControlUiTriggerLockShareSingleUserEvent>(OnHostControlUiTriggerLockShareSingleUserEvent);
            EventBus.StopListeningEvent<HostControlUiTriggerLockRoomAllEvent>(OnHostControlUiTriggerLockRoomAllEvent);
            EventBus.StopListeningEvent<HostControlRetrieveIndUserDataEvent>(OnHostControlRetrieveIndUserDataEvent);
            EventBus.StopListeningEvent<HostControlUiRequestShareStatusEvent>(OnHostControlUiRequestShareStatusEvent);
            EventBus.StopListeningEvent<NORVATECHostControlCheckHostCodeEvent>(OnNORVATECHostControlCheckHostCodeEvent);
        }

        /// <summary>
        /// Debug GUI: until the button is pressed only the button is drawn; once pressed, guiTag
        /// stays set and the space-management GUI is drawn in its place on each OnGUI call.
        /// </summary>
        private void OnGUI()
        {
            if (guiTag == SpaceManagementGuiTag)
            {
                OnSpaceManagementGUIUpdate();
            }
            else if (GUILayout.Button(SpaceManagementGuiTag))
            {
                guiTag = SpaceManagementGuiTag;
            }
        }

        #region Hosts
        /// <summary>Makes the user a host of the room with its host code (an owner, a session's creator, a co-host).</summary>
        private void AssignSelfToHost(string hostCode)
        {
            // Sets both the user's flag and the current room's flag, and keeps the code as the
            // room's AuthenticationCode; that stored code is what this user later hands on when
            // making someone else a co-host.
            Debug.Log($"[{TAG}::AssignSelfToHost]");
            VRMeetingDataManager.instance.UsersData.Me.IsHost = true;
            VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.IsHost = true;
            VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode = hostCode;
            EventBus.TriggerEvent(new HostControlBeAssignedAsHostEvent());
            EventBus.TriggerEvent(new HostControlRequestToSetHostControlGenieBtnStatusEvent(true));
        }

        private void UnAssignSelfFromHost()
        {
            Debug.Log($"[{TAG}::UnAssignSelfFromHost]");
            VRMeetingDataManager.instance.UsersData.Me.IsHost = false;
            VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.IsHost = false;
            // Dropping the code means a former host who triggers a co-host assignment would now
            // send a null code.
            VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode = null;
            EventBus.TriggerEvent(new HostControlBeUnAssignedHostEvent());
            EventBus.TriggerEvent(new HostControlRequestToSetHostControlGenieBtnStatusEvent(false));
        }

        private void OnBeAssignedCoHostEvent(VRMeetingMultiplayerHostControlBeAssignedCoHostEvent inEvent)
        {
            // The co-host message reaches the whole room, so only the member whose id matches acts
            // on it.
            User me = VRMeetingDataManager.instance.UsersData.Me;
            // The IsHost check turns a repeated assignment into a no-op, so the host events are
            // not raised twice.
            if (inEvent.userId == me.Profile.Id && !me.IsHost)
            {
                AssignSelfToHost(inEvent.hostCode);
            }
        }

        private void OnBeUnAssignedCoHostEvent(VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent inEvent)
        {
            User me = VRMeetingDataManager.instance.UsersData.Me;
            // Likewise, only a member that is currently host is unassigned, so a stray message to
            // a non-host raises nothing.
            if (inEvent.userId == me.Profile.Id && me.IsHost)
            {
                UnAssignSelfFromHost();
            }
        }

        private void OnHostControlUiTriggerAssignCoHostSingleUserEvent(HostControlUiTriggerAssignCoHostSingleUserEvent inEvent)
        {
            // Passes this host's own code, so the assignee becomes host with the same code the
            // room already uses.
            VRMeetingMultiplayerManager.instance.SendAssignCoHostMessage(inEvent.PlayerId, VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode);
        }

        private void OnHostControlUiTriggerUnAssignCoHostSingleUserEvent(HostControlUiTriggerUnAssignCoHostSingleUserEvent inEvent)
        {
            VRMeetingMultiplayerManager.instance.SendUnAssignCoHostMessage(inEvent.PlayerId);
        }

        private void OnTalratixHandleGuestToContainerEvent(TalratixHandleGuestToContainerEvent inEvent)
        {
            GuestLockToShare();
        }

        /// <summary>A host code typed in: the web service checks it; a valid one makes the user a host.</summary>
        private void OnNORVATECHostControlCheckHostCodeEvent(NORVATECHostControlCheckHostCodeEvent inEvent)
        {
            // The service answers with a plain string; only an exact "true" counts as valid, so
            // "True", "false" or any other body is treated as rejected.
            CheckHostCodeRequest(inEvent.hostCode, (string inStr) =>
            {
                bool isValid = inStr == "true";
                if (isValid)
                {
                    AssignSelfToHost(inEvent.hostCode);
                }
                EventBus.TriggerEvent(new NORVATECHostControlCheckHostCodeResultEvent(isValid));
            }, (string inErr) => EventBus.TriggerEvent(new NORVATECHostControlCheckHostCodeResultEvent(false)));
        }
        #endregion

        #region Locks
        private void OnHostControlUiTriggerLockEvent(HostControlUiTriggerLockEvent inEvent)
        {
            // A single player is wrapped as a one-element array so it goes through the same path
            // as multi-user requests.
            SetLock(inEvent.Command, new[] { inEvent.PlayerId }, inEvent.IsLock);
        }

        private void OnHostControlUiTriggerLockShareSingleUserEvent(HostControlUiTriggerLockShareSingleUserEvent inEvent)
        {
            LockToShareSingleUser(inEvent.PlayerId, inEvent.IsLock);
        }

        private void LockToShareSingleUser(string userId, bool isLock)
        {
            SetLock(HostControlCommand.LockShare, new[] { userId }, isLock);
        }

        /// <summary>Sets one lock of the members at the web service; once set, every member reads the locks again.</summary>
        private void SetLock(HostControlCommand command, string[] userIds, bool isLock)
        {
            // The loading indicator for this command is shown before the request and hidden only
            // in onSet; on failure OnHostControlRequestFailed hides it instead, without naming the
            // command.
            Debug.Log($"[{TAG}::SetLock] {command} {isLock} for {string.Join(",", userIds)}");
            EventBus.TriggerEvent(new HostControlRequestUiShowLoadingEvent(true, command));
            CallbackDefs.StringDelegate onSet = (string inStr) =>
            {
                EventBus.TriggerEvent(new HostControlRequestUiShowLoadingEvent(false, command));
                // Reading the locks again only after the service confirmed the change means
                // neither this host nor the other members read stale data.
                OnLocksChanged();
            };
            // Each command maps to its own web request; all of them share the same success and
            // failure callbacks.
            switch (command)
            {
                case HostControlCommand.Mute: SetHostControlIndividualUserMuteRequest(userIds, isLock, onSet, OnHostControlRequestFailed); break;
                case HostControlCommand.LockTeleport: SetHostControlIndividualUserLockTeleportRequest(userIds, isLock, onSet, OnHostControlRequestFailed); break;
                case HostControlCommand.LockShare: SetHostControlIndividualUserLockShareRequest(userIds, isLock, onSet, OnHostControlRequestFailed); break;
                case HostControlCommand.LockToSeat: SetHostControlIndividualUserLockToSeatRequest(userIds, isLock, onSet, OnHostControlRequestFailed); break;
                case HostControlCommand.LockSnapshot: SetHostControlIndividualUserLockSnapshotRequest(userIds, isLock, onSet, OnHostControlRequestFailed); break;
                case HostControlCommand.LockDrawing: SetHostControlIndividualUserLockDrawingRequest(userIds, isLock, onSet, OnHostControlRequestFailed); break;
                case HostControlCommand.LockLaser: SetHostControlIndividualUserLockLaserRequest(userIds, isLock, onSet, OnHostControlRequestFailed); break;
                case HostControlCommand.LockTeamNote: SetHostControlIndividualUserLockTeamNoteRequest(userIds, isLock, onSet, OnHostControlRequestFailed); break;
                case HostControlCommand.LockEmoji: SetHostControlIndividualUserLockEmojiRequest(userIds, isLock, onSet, OnHostControlRequestFailed); break;
            }
        }

        /// <summary>Locks (or clears) every function for the whole room.</summary>
        private void OnHostControlUiTriggerLockRoomAllEvent(HostControlUiTriggerLockRoomAllEvent inEvent)
        {
            // Builds one status with all nine locks set to the same value, e.g. isLock true gives
            // Mute through LockEmoji all locked.
            HostControlStatusData data = new HostControlStatusData();
            foreach (HostControlCommand command in LockCommands)
            {
                data.SetLocked(command, inEvent.isLock);
            }
            // Locking sends that full status, while unlocking sends a clear request rather than an
            // all-false status; both end in the same refresh.
            if (inEvent.isLock)
            {
                SetHostControlStatusData(data, (string inStr) => OnLocksChanged(), OnHostControlRequestFailed);
            }
            else
            {
                SendClearHostControlStatusDataRequest((string inStr) => OnLocksChanged(), OnHostControlRequestFailed);
            }
        }

        /// <summary>
        /// Refreshes this member directly first, then sends a room message so each other member
        /// runs its own read of the locks.
        /// </summary>
        private void OnLocksChanged()
        {
            OnHostControlRetrieveIndUserDataEvent(null);
            VRMeetingMultiplayerManager.instance.SendAskToRefreshHostControlDataMessage();
        }

        private void OnHostControlRequestFailed(string inErr)
        {
            Debug.LogError($"[{TAG}::OnHostControlRequestFailed] {inErr}");
            EventBus.TriggerEvent(new HostControlRequestUiShowLoadingEvent(false));
        }

        /// <summary>Reads the room's locks and the members' from the web service, for the UI and for the user's own.</summary>
        private void OnHostControlRetrieveIndUserDataEvent(HostControlRetrieveIndUserDataEvent inEvent)
        {
            // The room-wide status is fetched first and the per-user request is made only inside
            // its success callback, so statusData is already current when OnIndividualUsersData
            // uses it.
            GetHostControlStatusData((string inStatus) =>
            {
                statusData = JsonUtility.FromJson<HostControlStatusData>(inStatus);
                EventBus.TriggerEvent(new HostControlUpdateUiRoomScaleBtnStatusEvent(statusData));
                // The user's own id goes first, followed by every online user's id, so one request
                // covers both the UI's list and the user's own locks.
                string[] userIds = new[] { VRMeetingDataManager.instance.UsersData.Me.Profile.Id }
                    .Concat(VRMeetingDataManager.instance.UsersData.AllOnlineUsers.Select(u => u.Profile.Id)).ToArray();
                GetHostControlIndividualUserLockStatusRequest(userIds, OnIndividualUsersData, OnHostControlRequestFailed);
            }, OnHostControlRequestFailed);
        }

        private void OnIndividualUsersData(string inStr)
        {
            // JsonUtility cannot parse a top-level JSON array, so the answer is wrapped as an
            // object first: "[{...},{...}]" becomes "{ \"array\": [{...},{...}]}" and is read
            // through the wrapper's array field. ToDictionary expects each userId once in the
            // answer.
            Dictionary<string, HostControlIndividualUserData> usersData = JsonUtility.FromJson<Wrapper<HostControlIndividualUserData>>("{ \"array\": " + inStr + "}").array
                .ToDictionary(u => u.userId);
            EventBus.TriggerEvent(new HostControlUpdateUiIndUserEvent(usersData));

            User me = VRMeetingDataManager.instance.UsersData.Me;
            // The answer must contain the user's own entry, since the indexer throws when the key
            // is missing.
            HostControlIndividualUserData selfData = usersData[me.Profile.Id];
            foreach (HostControlCommand command in LockCommands)
            {
                // A lock applies if it was set for this user alone, or if it was set room-wide and
                // the user is not a host. Example: room-wide LockLaser on, individual off, gives
                // true for a member but false for a host, while an individual lock binds a host
                // too.
                bool isLock = selfData.IsLocked(command) || (statusData.IsLocked(command) && !me.IsHost);
                // Unchanged locks raise nothing, so reading again after an unrelated change does
                // not re-send, say, a mute that is already in effect.
                if (isLock != selfLockStatus.IsLocked(command))
                {
                    selfLockStatus.SetLocked(command, isLock);
                    TriggerBeRequestedToLockEvent(command, isLock);
                }
            }
        }

        private static void TriggerBeRequestedToLockEvent(HostControlCommand command, bool isLock)
        {
            Debug.Log($"[{TAG}::TriggerBeRequestedToLockEvent] {command} {isLock}");
            // Translates each command into its own lock event; LockDrawing is raised as the 3D
            // drawing lock event.
            switch (command)
            {
                case HostControlCommand.Mute: EventBus.TriggerEvent(new HostControlBeRequestedToMuteEvent(isLock)); break;
                case HostControlCommand.LockTeleport: EventBus.TriggerEvent(new HostControlBeRequestedToLockTeleportEvent(isLock)); break;
                case HostControlCommand.LockShare: EventBus.TriggerEvent(new HostControlBeRequestedToLockShareEvent(isLock)); break;
                case HostControlCommand.LockToSeat: EventBus.TriggerEvent(new HostControlBeRequestedToLockToSeatEvent(isLock)); break;
                case HostControlCommand.LockSnapshot: EventBus.TriggerEvent(new HostControlBeRequestedToLockSnapshotEvent(isLock)); break;
                case HostControlCommand.LockDrawing: EventBus.TriggerEvent(new HostControlBeRequestedToLock3dDrawingEvent(isLock)); break;
                case HostControlCommand.LockLaser: EventBus.TriggerEvent(new HostControlBeRequestedToLockLaserEvent(isLock)); break;
                case HostControlCommand.LockTeamNote: EventBus.TriggerEvent(new HostControlBeRequestedToLockTeamNoteEvent(isLock)); break;
                case HostControlCommand.LockEmoji: EventBus.TriggerEvent(new HostControlBeRequestedToLockEmojiEvent(isLock)); break;
            }
        }

        private void OnHostControlUiRequestShareStatusEvent(HostControlUiRequestShareStatusEvent inEvent)
        {
            // Answers from the last effective share lock held in selfLockStatus, without asking
            // the web service, so it reflects the most recent read.
            EventBus.TriggerEvent(new HostControlUpdateUiShareStatusEvent(selfLockStatus.isLockShare));
        }
        #endregion
    }
}
