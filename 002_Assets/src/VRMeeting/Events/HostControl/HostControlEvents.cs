/*
 * Defines the host-control event payloads: plain classes whose fields are set by their
 * constructors and, with one exception, are readonly. The class names group them. BeRequested and
 * BeAssigned events carry commands aimed at the local user. UiTrigger events carry choices made in
 * the host-control interface. UpdateUi and Retrieve events carry data back to that interface, and
 * Telemetry events mark interface opens and closes. Lock and mute triggers come in all-users and
 * single-user forms, and the single-user forms add a PlayerId. Lists and dictionaries are stored
 * by reference, never copied.
 */
using CommonComponent;
using System.Collections.Generic;
using VRMeeting.HostControl;
using VRMeeting.Altatro.TALRATIX.OMC;

namespace VRMeeting.Events.HostControl
{
    /// <summary>
    /// Carries no data; like the other parameterless classes in this file, its type alone is the
    /// message.
    /// </summary>
    public class HostControlBeAssignedAsHostEvent
    {
        public HostControlBeAssignedAsHostEvent() { }
    }

    /// <summary>
    /// The single flag is the only context this kick request carries: no user list or sender is
    /// included.
    /// </summary>
    public class HostControlBeRequestedKickAllGuestsEvent
    {
        public readonly bool isInHome;

        public HostControlBeRequestedKickAllGuestsEvent(bool isInHome)
        {
            this.isInHome = isInHome;
        }
    }

    /// <summary>
    /// Position and rotation arrive as six separate floats rather than vectors, so a receiver
    /// rebuilds them; for example posX 1, posY 0, posZ 2 gives the point (1, 0, 2). The constructor
    /// maps each in-parameter to its field in order, so swapping arguments at a call site silently
    /// swaps axes.
    /// </summary>
    public class HostControlBeRequestedToGroupTeleportEvent
    {
        public readonly float posX;
        public readonly float posY;
        public readonly float posZ;
        public readonly float rotX;
        public readonly float rotY;
        public readonly float rotZ;
        public readonly string regionName;

        public HostControlBeRequestedToGroupTeleportEvent(float inPosX, float inPosY, float inPosZ, float inRotX, float inRotY, float inRotZ, string inRegionName)
        {
            posX = inPosX;
            posY = inPosY;
            posZ = inPosZ;
            rotX = inRotX;
            rotY = inRotY;
            rotZ = inRotZ;
            regionName = inRegionName;
        }
    }

    /// <summary>
    /// This and the following BeRequestedToLock events share one shape: a single isLock flag fixed
    /// at construction.
    /// </summary>
    public class HostControlBeRequestedToLock3dDrawingEvent
    {
        public readonly bool isLock;

        public HostControlBeRequestedToLock3dDrawingEvent(bool inIsLock)
        {
            isLock = inIsLock;
        }
    }

    public class HostControlBeRequestedToLockEmojiEvent
    {
        public readonly bool isLock;

        public HostControlBeRequestedToLockEmojiEvent(bool inIsLock)
        {
            isLock = inIsLock;
        }
    }

    public class HostControlBeRequestedToLockLaserEvent
    {
        public readonly bool isLock;

        public HostControlBeRequestedToLockLaserEvent(bool inIsLock)
        {
            isLock = inIsLock;
        }
    }

    public class HostControlBeRequestedToLockShareEvent
    {
        public readonly bool isLock;

        public HostControlBeRequestedToLockShareEvent(bool inIsLock)
        {
            isLock = inIsLock;
        }
    }

    public class HostControlBeRequestedToLockSnapshotEvent
    {
        public readonly bool isLock;

        public HostControlBeRequestedToLockSnapshotEvent(bool inIsLock)
        {
            isLock = inIsLock;
        }
    }

    public class HostControlBeRequestedToLockTeamNoteEvent
    {
        public readonly bool isLock;

        public HostControlBeRequestedToLockTeamNoteEvent(bool inIsLock)
        {
            isLock = inIsLock;
        }
    }

    /// <summary>
    /// Differs from its siblings by also carrying sender. That field is public but not readonly, so
    /// any receiver can reassign it. It defaults to an empty string, but a caller can still pass
    /// null.
    /// </summary>
    public class HostControlBeRequestedToLockTeleportEvent
    {
        public readonly bool isLock;
        public string sender = "";

        public HostControlBeRequestedToLockTeleportEvent(bool inIsLock, string sender = "")
        {
            isLock = inIsLock;
            this.sender = sender;
        }
    }

    public class HostControlBeRequestedToLockToSeatEvent
    {
        public readonly bool isLock;

        public HostControlBeRequestedToLockToSeatEvent(bool inIsLock)
        {
            isLock = inIsLock;
        }
    }

    /// <summary>
    /// Identifies the seat by a table index and a seat index. Neither is range-checked here, so
    /// negative or out-of-range values reach the receiver as given.
    /// </summary>
    public class HostControlBeRequestedToLockToSpecificSeatEvent
    {
        public readonly bool isLock;
        public readonly int tableIndex;
        public readonly int seatIndex;

        public HostControlBeRequestedToLockToSpecificSeatEvent(bool inIsLock, int inTableIndex, int inSeatIndex)
        {
            isLock = inIsLock;
            tableIndex = inTableIndex;
            seatIndex = inSeatIndex;
        }
    }

    public class HostControlBeRequestedToMuteEvent
    {
        public readonly bool isMute;

        public HostControlBeRequestedToMuteEvent(bool inIsMute)
        {
            isMute = inIsMute;
        }
    }

    /// <summary>
    /// Counterpart of the assigned-as-host event, and like it carries no data.
    /// </summary>
    public class HostControlBeUnAssignedHostEvent
    {
        public HostControlBeUnAssignedHostEvent() { }
    }

    public class HostControlRequestCloseHostControlMenuEvent
    {
        public HostControlRequestCloseHostControlMenuEvent() { }
    }

    /// <summary>
    /// Carries no data; by name it pairs with HostControlRetrieveGroupTeleportRegionDataEvent,
    /// which carries the regions data.
    /// </summary>
    public class HostControlRequestGroupTeleportRegionDataEvent
    {
        public HostControlRequestGroupTeleportRegionDataEvent() { }
    }

    /// <summary>
    /// Pairs a region name with spot data from the GroupTeleport namespace. Either may be null,
    /// since nothing here checks them.
    /// </summary>
    public class HostControlRequestGroupTeleportToSpecificRegionEvent
    {
        public readonly string RegionName;
        public readonly VRMeeting.GroupTeleport.GroupTeleportSpecifySpotData SpecifySpotData;

        public HostControlRequestGroupTeleportToSpecificRegionEvent(string regionName, VRMeeting.GroupTeleport.GroupTeleportSpecifySpotData specifySpotData)
        {
            RegionName = regionName;
            SpecifySpotData = specifySpotData;
        }
    }

    /// <summary>
    /// Targets a whole space by room token, unlike the event above, which targets a region by name.
    /// </summary>
    public class HostControlRequestGroupTeleportToSpecificSpaceEvent
    {
        public readonly string TargetRoomToken;

        public HostControlRequestGroupTeleportToSpecificSpaceEvent(string targetRoomToken)
        {
            TargetRoomToken = targetRoomToken;
        }
    }

    public class HostControlRequestToSetHostControlGenieBtnStatusEvent
    {
        public readonly bool enable;

        public HostControlRequestToSetHostControlGenieBtnStatusEvent(bool inEnable)
        {
            enable = inEnable;
        }
    }

    /// <summary>
    /// The command defaults to HostControlCommand.None, so a caller that only shows or hides the
    /// loading state need not name a command.
    /// </summary>
    public class HostControlRequestUiShowLoadingEvent
    {
        public readonly bool show;
        public readonly HostControlCommand command;

        public HostControlRequestUiShowLoadingEvent(bool inShow, HostControlCommand inCommand = HostControlCommand.None)
        {
            show = inShow;
            command = inCommand;
        }
    }

    public class HostControlRetrieveGroupTeleportRegionDataEvent
    {
        public readonly HostControlGroupTeleportWholeRegionsData regionsData;

        public HostControlRetrieveGroupTeleportRegionDataEvent(HostControlGroupTeleportWholeRegionsData inData)
        {
            regionsData = inData;
        }
    }

    /// <summary>
    /// This and the following parameterless events carry no payload, so a receiver reacts to the
    /// type alone.
    /// </summary>
    public class HostControlRetrieveIndUserDataEvent
    {
        public HostControlRetrieveIndUserDataEvent() { }
    }

    public class HostControlTelemetryCloseUiEvent
    {
        public HostControlTelemetryCloseUiEvent() { }
    }

    public class HostControlTelemetryOpenParticipantUiEvent
    {
        public HostControlTelemetryOpenParticipantUiEvent() { }
    }

    public class HostControlTelemetryOpenUiEvent
    {
        public HostControlTelemetryOpenUiEvent() { }
    }

    public class HostControlUiRequestNewJoinRoomUserDataEvent
    {
        public HostControlUiRequestNewJoinRoomUserDataEvent() { }
    }

    public class HostControlUiRequestShareStatusEvent
    {
        public HostControlUiRequestShareStatusEvent() { }
    }

    public class HostControlUiRequestStatusDataEvent
    {
        public HostControlUiRequestStatusDataEvent() { }
    }

    /// <summary>
    /// PlayerId is the string key of the single user to act on; the single-user UiTrigger events
    /// below use the same kind of key.
    /// </summary>
    public class HostControlUiTriggerAssignCoHostSingleUserEvent
    {
        public readonly string PlayerId;

        public HostControlUiTriggerAssignCoHostSingleUserEvent(string inPlayerId)
        {
            PlayerId = inPlayerId;
        }
    }

    public class HostControlUiTriggerKickAllGuestsEvent
    {
        public HostControlUiTriggerKickAllGuestsEvent() { }
    }

    public class HostControlUiTriggerKickSingleGuestEvent
    {
        public readonly string userId;

        public HostControlUiTriggerKickSingleGuestEvent(string userId)
        {
            this.userId = userId;
        }
    }

    /// <summary>
    /// Command chooses the feature, PlayerId the user and IsLock the direction, so this one class
    /// can express a lock for any command value. The feature-specific classes below instead fix
    /// their feature in the type.
    /// </summary>
    public class HostControlUiTriggerLockEvent
    {
        public readonly HostControlCommand Command;
        public readonly string PlayerId;
        public readonly bool IsLock;

        public HostControlUiTriggerLockEvent(HostControlCommand inCommand, string inPlayerId, bool inLock)
        {
            Command = inCommand;
            PlayerId = inPlayerId;
            IsLock = inLock;
        }
    }

    /// <summary>
    /// Room-wide triggers name their flag isLock, the all-users triggers below name it Lock, and
    /// the single-user ones IsLock. A receiver must read the name its class actually uses.
    /// </summary>
    public class HostControlUiTriggerLockRoom3dDrawingEvent
    {
        public readonly bool isLock;

        public HostControlUiTriggerLockRoom3dDrawingEvent(bool inIsLock)
        {
            isLock = inIsLock;
        }
    }

    public class HostControlUiTriggerLockRoomAllEvent
    {
        public readonly bool isLock;

        public HostControlUiTriggerLockRoomAllEvent(bool inIsLock)
        {
            isLock = inIsLock;
        }
    }

    public class HostControlUiTriggerLockRoomEmojiEvent
    {
        public readonly bool isLock;

        public HostControlUiTriggerLockRoomEmojiEvent(bool inIsLock)
        {
            isLock = inIsLock;
        }
    }

    public class HostControlUiTriggerLockRoomLaserEvent
    {
        public readonly bool isLock;

        public HostControlUiTriggerLockRoomLaserEvent(bool inIsLock)
        {
            isLock = inIsLock;
        }
    }

    public class HostControlUiTriggerLockRoomTeamNoteEvent
    {
        public readonly bool isLock;

        public HostControlUiTriggerLockRoomTeamNoteEvent(bool inIsLock)
        {
            isLock = inIsLock;
        }
    }

    /// <summary>
    /// Applies to every user at once, so it carries no PlayerId.
    /// </summary>
    public class HostControlUiTriggerLockShareAllUsersEvent
    {
        public readonly bool Lock;

        public HostControlUiTriggerLockShareAllUsersEvent(bool inLock)
        {
            Lock = inLock;
        }
    }

    /// <summary>
    /// Single-user form of the share lock: the PlayerId string selects the user and IsLock the
    /// direction.
    /// </summary>
    public class HostControlUiTriggerLockShareSingleUserEvent
    {
        public readonly string PlayerId;
        public readonly bool IsLock;

        public HostControlUiTriggerLockShareSingleUserEvent(string inPlayerId, bool inLock)
        {
            PlayerId = inPlayerId;
            IsLock = inLock;
        }
    }

    public class HostControlUiTriggerLockSnapshotEvent
    {
        public readonly bool isLock;

        public HostControlUiTriggerLockSnapshotEvent(bool inIsLock)
        {
            isLock = inIsLock;
        }
    }

    public class HostControlUiTriggerLockTeleportAllUsersEvent
    {
        public readonly bool Lock;

        public HostControlUiTriggerLockTeleportAllUsersEvent(bool inLock)
        {
            Lock = inLock;
        }
    }

    public class HostControlUiTriggerLockTeleportSingleUserEvent
    {
        public readonly string PlayerId;
        public readonly bool IsLock;

        public HostControlUiTriggerLockTeleportSingleUserEvent(string inPlayerId, bool inLock)
        {
            PlayerId = inPlayerId;
            IsLock = inLock;
        }
    }

    public class HostControlUiTriggerLockToSeatAllUsersEvent
    {
        public readonly bool Lock;

        public HostControlUiTriggerLockToSeatAllUsersEvent(bool inLock)
        {
            Lock = inLock;
        }
    }

    public class HostControlUiTriggerLockToSeatSingleUserEvent
    {
        public readonly string PlayerId;
        public readonly bool IsLock;

        public HostControlUiTriggerLockToSeatSingleUserEvent(string inPlayerId, bool inLock)
        {
            PlayerId = inPlayerId;
            IsLock = inLock;
        }
    }

    /// <summary>
    /// The all-users mute uses the Mute field name; its single-user counterpart below adds PlayerId
    /// and uses IsMute.
    /// </summary>
    public class HostControlUiTriggerMuteAllUsersEvent
    {
        public readonly bool Mute;

        public HostControlUiTriggerMuteAllUsersEvent(bool inMute)
        {
            Mute = inMute;
        }
    }

    public class HostControlUiTriggerMuteSingleUsersEvent
    {
        public readonly string PlayerId;
        public readonly bool IsMute;

        public HostControlUiTriggerMuteSingleUsersEvent(string inPlayerId, bool inMute)
        {
            PlayerId = inPlayerId;
            IsMute = inMute;
        }
    }

    public class HostControlUiTriggerUnAssignCoHostSingleUserEvent
    {
        public readonly string PlayerId;

        public HostControlUiTriggerUnAssignCoHostSingleUserEvent(string inPlayerId)
        {
            PlayerId = inPlayerId;
        }
    }

    /// <summary>
    /// Keyed by string. The dictionary is stored by reference, so entries the sender adds or
    /// removes later are visible through this event.
    /// </summary>
    public class HostControlUpdateUiIndUserEvent
    {
        public readonly Dictionary<string, HostControlIndividualUserData> individualUsersData;

        public HostControlUpdateUiIndUserEvent(Dictionary<string, HostControlIndividualUserData> inData)
        {
            individualUsersData = inData;
        }
    }

    public class HostControlUpdateUiRoomScaleBtnStatusEvent
    {
        public readonly HostControlStatusData statusData;

        public HostControlUpdateUiRoomScaleBtnStatusEvent(HostControlStatusData inData)
        {
            statusData = inData;
        }
    }

    public class HostControlUpdateUiShareStatusEvent
    {
        public readonly bool isBeLockedShare;

        public HostControlUpdateUiShareStatusEvent(bool inLock)
        {
            isBeLockedShare = inLock;
        }
    }

    /// <summary>
    /// The list is kept exactly as passed, including a null reference, since the constructor does
    /// no check.
    /// </summary>
    public class HostControlUpdateUiUserListOrderEvent
    {
        public readonly List<string> newJoinRoomUsers;

        public HostControlUpdateUiUserListOrderEvent(List<string> inUsers)
        {
            newJoinRoomUsers = inUsers;
        }
    }

    /// <summary>
    /// Request side of a host-code check. The result event below carries only a validity flag, not
    /// the code, so a receiver of the result cannot tell from it alone which code was checked.
    /// </summary>
    public class NORVATECHostControlCheckHostCodeEvent
    {
        public readonly string hostCode;

        public NORVATECHostControlCheckHostCodeEvent(string hostCode)
        {
            this.hostCode = hostCode;
        }
    }

    public class NORVATECHostControlCheckHostCodeResultEvent
    {
        public readonly bool isValid;

        public NORVATECHostControlCheckHostCodeResultEvent(bool isValid)
        {
            this.isValid = isValid;
        }
    }

    public class NORVATECHostControlOpenPopupDialogEvent
    {
        public NORVATECHostControlOpenPopupDialogEvent() { }
    }

    public class NORVATECHostControlClosePopupDialogEvent
    {
        public NORVATECHostControlClosePopupDialogEvent() { }
    }

    public class TalratixHostControlRequestHostListEvent
    {
        public TalratixHostControlRequestHostListEvent() { }
    }

    /// <summary>
    /// Bundles a host table, an invite list and a self-role list, all passed by reference. Any of
    /// them may be null, since the constructor does not check them.
    /// </summary>
    public class TalratixHostControlResponseHostListEvent
    {
        public readonly Dictionary<string, TalratixOwnerInfoBasic> talratixHostTable;
        public readonly List<TalratixUserInfoBasic> inviteUserList;
        public readonly List<string> selfRoleList;

        public TalratixHostControlResponseHostListEvent(Dictionary<string, TalratixOwnerInfoBasic> talratixHostTable, List<TalratixUserInfoBasic> inviteUserList, List<string> selfRoleList)
        {
            this.talratixHostTable = talratixHostTable;
            this.inviteUserList = inviteUserList;
            this.selfRoleList = selfRoleList;
        }
    }

    /// <summary>
    /// Carries a numeric session id together with creator id, creator name and host code. All four
    /// are set in one constructor call, so the event has no partially filled form.
    /// </summary>
    public class TalratixHostControlSessionStartEvent
    {
        public readonly long id;
        public readonly string creatorId;
        public readonly string creatorName;
        public readonly string hostCode;

        public TalratixHostControlSessionStartEvent(long id, string creatorId, string creatorName, string hostCode)
        {
            this.id = id;
            this.creatorId = creatorId;
            this.creatorName = creatorName;
            this.hostCode = hostCode;
        }
    }

    public class TalratixHostControlAllSessionEndEvent
    {
        public TalratixHostControlAllSessionEndEvent() { }
    }

    public class OpenRolesAndPermissionPanelEvent
    {
        public OpenRolesAndPermissionPanelEvent() { }
    }

    /// <summary>
    /// Carries the panel controller instance itself; the closed event below carries the same type,
    /// so a receiver can match a close to an earlier open by reference.
    /// </summary>
    public class RolesAndPermissionPanelOpenedEvent
    {
        public readonly VRMeeting.HostControl.UI.RolesAndPermissionsPanelController panelController;

        public RolesAndPermissionPanelOpenedEvent(VRMeeting.HostControl.UI.RolesAndPermissionsPanelController panel)
        {
            panelController = panel;
        }
    }

    public class RolesAndPermissionPanelClosedEvent
    {
        public readonly VRMeeting.HostControl.UI.RolesAndPermissionsPanelController panelController;

        public RolesAndPermissionPanelClosedEvent(VRMeeting.HostControl.UI.RolesAndPermissionsPanelController panel)
        {
            panelController = panel;
        }
    }
}
