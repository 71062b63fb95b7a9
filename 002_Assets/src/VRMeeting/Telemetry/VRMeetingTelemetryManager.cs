/*
 * Turns the app's bus events into telemetry events sent through the inherited SendEvent, with
 * anonymous-object properties such as the room token and elapsed seconds. Six event types are
 * subscribed in OnEnable and unsubscribed in OnDisable, and Start registers a pause handler with
 * the life-cycle manager. Awake marks a first-time user when the unexpected-close preference key
 * is absent. Durations use Time.realtimeSinceStartup, and a start time of 0 means nothing is being
 * timed. Each calculation adds the open span, returns or sends the total, and sets its fields back
 * to 0. Room values come from currentFileRoomData, which is null outside a room.
 */
using System.Collections.Generic;
using System.Linq;
using CommonComponent;
using UnityEngine;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.BI;
using VRMeeting.Character;
using VRMeeting.Data;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.AvatarEvents;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.TeleportEvents;
using VRMeeting.TimeUtils;

namespace VRMeeting.Telemetry
{
    /// <summary>
    /// The app's telemetry: the app's states (start, sign-in, entering and leaving a room), teleports, the avatar and the
    /// app's pauses, sent as telemetry events and as BI events (VRMeetingBIManager); entering a TALRATIX room is reported
    /// to the OMC's usage service too (VRMeetingResourceUsageManager). The times of the avatar's poses and of the room's
    /// subregions are summed per session.
    /// </summary>
    public partial class VRMeetingTelemetryManager : TelemetryManager
    {
        /// <summary>
        /// Labels for the reasons a user can leave a room, one string per reason.
        /// </summary>
        private const string labelLeaveRoomCauseBeKicked = "be_kicked";
        private const string labelLeaveRoomCauseCloseApp = "close_app";
        private const string labelLeaveRoomCauseDisconnect = "disconnect";
        private const string labelLeaveRoomCauseVoiceDisconnect = "voice_disconnect";
        private const string labelLeaveRoomCauseLeaveButton = "leave_button";
        private const string labelLeaveRoomCauseUserNeedRelogin = "need_relogin";
        private const string labelLeaveRoomCauseOwnerLeft = "owner_left";
        private const string labelLeaveRoomCauseOwnerDisconnect = "owner_disconnect";
        private const string labelLeaveRoomCauseSuspendTimeOut = "suspend_timeout";
        private const string labelLeaveRoomCausePortal = "portal";
        private const string labelLeaveRoomCauseVisit = "visit";
        private const string labelLeaveRoomCauseBeInvited = "be_invited";
        private const string labelLeaveRoomCauseSignOut = "sign_out";

        /// <summary>
        /// Set back to Free by CalculateAvatarPoseDuration, together with the pose times.
        /// </summary>
        private AvatarPoseState previousAvatarPoseState = AvatarPoseState.Free;
        /// <summary>
        /// Per pose, the realtime at which the current stay began, where 0 means not in that pose.
        /// It is not readonly because CalculateAvatarPoseDuration swaps in a new dictionary.
        /// </summary>
        private Dictionary<AvatarPoseState, float> avatarPoseStartTime = new Dictionary<AvatarPoseState, float>();
        private readonly Dictionary<AvatarPoseState, float> avatarPoseTotalTime = new Dictionary<AvatarPoseState, float>();

        /// <summary>
        /// Starts empty, and HandleEnterSubregion maps null to empty, so the value stays usable as
        /// a dictionary key.
        /// </summary>
        private string currentRegionId = "";
        /// <summary>
        /// Presentation-region time is kept in three layers: the start of the open stay (0 when
        /// outside), the finished total that CalculateStaySubregionDuration hands out and zeroes,
        /// and the session figure that SendRegionTimeSpent reports and zeroes. The garden fields
        /// below follow the same pattern.
        /// </summary>
        private float stayPresentationRegionStartTime;
        private float stayPresentationRegionTotalTime;
        private float stayPresentationRegionTotalTimeASession;
        private float stayGardenRegionStartTime;
        private float stayGardenRegionTotalTime;
        private float stayGardenRegionTotalTimeASession;
        /// <summary>
        /// Per region id, the start of the open stay and the summed seconds;
        /// CalculateStaySubregionDurationOfPersonalOffice moves spans from the first into the
        /// second.
        /// </summary>
        private readonly Dictionary<string, float> stayRegionStartTimeDictionary = new Dictionary<string, float>();
        private readonly Dictionary<string, float> stayRegionDurationDictionary = new Dictionary<string, float>();

        private float stayLobbyStartTime;
        private float stayLobbyTotalTimeASession;
        private float roomStartUsingTime;
        private float userSpawnTime;
        private long startSessionTimestamp;
        private bool isFirstTimeUser;
        private string currentMusicName = "";

        private LeaveRoomCauseEvent.LeaveRoomCause leaveCause = LeaveRoomCauseEvent.LeaveRoomCause.Unknown;
        private TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod inputRoomInfoMethod = TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod.Unknown;
        private VRMeetingTelemetryDefinition.Funnel currentFunnelPage = VRMeetingTelemetryDefinition.Funnel.VR_Page_Scene_Lobby;

        private FileRoomData currentFileRoomData;
        private bool isRetrievingOrgMeetingData;
        private bool isRetrievingMeetingSessionId;
        private bool isRetrievingDestinationOrgIdAndName;
        private readonly Dictionary<long, DynamicSessionData> cachedDynamicSessions = new Dictionary<long, DynamicSessionData>();
        private DynamicSessionData curDynamicSessionData;

        // The avatar as the user last dressed it.
        private string currentAvatar = "";
        private string currentSuitType = "";
        private string currentSuitColor = "";
        private string currentShirtColor = "";
        private string currentShirtPattern = "";

        /// <summary>
        /// SetAppColosedUnexpectedly writes this key, so its absence means no run has been recorded
        /// on this device. Awake runs before this object's handlers are registered, so they cannot
        /// write the key first.
        /// </summary>
        private void Awake()
        {
            isFirstTimeUser = !PlayerPrefs.HasKey(VRMeetingBIManager.AppClosedUnexpectedlyKey);
        }

        private void OnEnable()
        {
            // Everything subscribed here is undone in OnDisable, so a disabled manager gets no
            // events; both lists must name the same handlers.
            EventBus.StartListeningEvent<StateToChangeEvent>(TriggerStateChange);
            EventBus.StartListeningEvent<LeaveRoomCauseEvent>(OnLeaveRoomCause);
            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinRoom);
            EventBus.StartListeningEvent<StartTeleportingEvent>(OnStartTeleporting);
            EventBus.StartListeningEvent<FirstTimeCreateSelfAvatarEvent>(OnFirstTimeCreateSelfAvatar);
            EventBus.StartListeningEvent<InputFocusChangedEvent>(OnInputFocusChanged);
        }

        private void Start()
        {
            // Registered in Start, so it happens once per object rather than at every enable; the
            // life-cycle manager's instance must exist by then.
            VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.TelemetryManager, OnApplicationPauseHandler);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<StateToChangeEvent>(TriggerStateChange);
            EventBus.StopListeningEvent<LeaveRoomCauseEvent>(OnLeaveRoomCause);
            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinRoom);
            EventBus.StopListeningEvent<StartTeleportingEvent>(OnStartTeleporting);
            EventBus.StopListeningEvent<FirstTimeCreateSelfAvatarEvent>(OnFirstTimeCreateSelfAvatar);
            EventBus.StopListeningEvent<InputFocusChangedEvent>(OnInputFocusChanged);
        }

        #region Room
        /// <summary>
        /// After CleanFileRoomData, the token is empty and both office checks are false.
        /// </summary>
        private void SetFileRoomData(FileRoomData fileRoomData)
        {
            currentFileRoomData = fileRoomData;
        }

        private void CleanFileRoomData()
        {
            currentFileRoomData = null;
        }

        private string GetRoomToken()
        {
            // Outside a room, events carry an empty room token.
            return currentFileRoomData != null ? currentFileRoomData.token : string.Empty;
        }

        private bool IsCurrentRoomPersonalOffice()
        {
            return currentFileRoomData != null && currentFileRoomData.isPersonalOffice;
        }

        private bool IsCurrentRoomMyHome()
        {
            // The office check runs first and is false for a null room, so creator is never read
            // from null. The room counts as home only when its creator equals the signed-in user's
            // id.
            return IsCurrentRoomPersonalOffice() && currentFileRoomData.creator == VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
        }

        private void HandleStartUsingRoom()
        {
            // Real seconds, not scaled by Time.timeScale, so slowed game time does not shorten the
            // measure.
            roomStartUsingTime = Time.realtimeSinceStartup;
            SendEvent("start_using_room", new { room = GetRoomToken() });
        }

        private void HandleStopUsingRoom()
        {
            // 0 means no room is in use, so a stop without a start, or a second stop, sends
            // nothing. For example, a start at 120.5 and a stop at 300 send 179.5 seconds.
            if (roomStartUsingTime == 0f)
            {
                return;
            }
            SendEvent("stop_using_room", new { room = GetRoomToken(), seconds = Time.realtimeSinceStartup - roomStartUsingTime });
            roomStartUsingTime = 0f;
        }

        /// <summary>Keeps that the app runs (1) or was paused or left (0): still 1 at the next start means it was closed unexpectedly.</summary>
        private void SetAppColosedUnexpectedly(int closedUnexpectedly)
        {
            PlayerPrefs.SetInt(VRMeetingBIManager.AppClosedUnexpectedlyKey, closedUnexpectedly);
        }
        #endregion

        #region Avatar pose and subregions
        /// <summary>The time in poses other than free this session, and the time in the room; the pose times start again.</summary>
        private void CalculateAvatarPoseDuration(out float avatarPoseTotalTimeASession, out float roomAvatarPoseTotalTimeASession)
        {
            float now = Time.realtimeSinceStartup;
            // Finished stays plus every open one. For example, a total of 30 and a stay begun at
            // 100 give 30 + (150 − 100) = 80 at time 150; starts of 0 are skipped.
            avatarPoseTotalTimeASession = avatarPoseTotalTime.Values.Sum() + avatarPoseStartTime.Values.Where(t => t != 0f).Sum(t => now - t);
            // Room time is 0 when no room is in use; the room timer itself is not reset here.
            roomAvatarPoseTotalTimeASession = roomStartUsingTime != 0f ? now - roomStartUsingTime : 0f;
            // Cleared after reading, so a second call straight away returns 0 for the poses.
            avatarPoseTotalTime.Clear();
            avatarPoseStartTime = new Dictionary<AvatarPoseState, float>();
            previousAvatarPoseState = AvatarPoseState.Free;
        }

        private void HandleEnterSubregion(string regionId)
        {
            // Must run before currentRegionId changes, because it finds the region being left by
            // the old id.
            CalculateStaySubregionDurationOfPersonalOffice();
            float now = Time.realtimeSinceStartup;
            currentRegionId = regionId ?? "";
            stayRegionStartTimeDictionary[currentRegionId] = now;
            // Each timer restarts only in a region of its kind; any other region sets it to 0,
            // which stops it.
            stayPresentationRegionStartTime = VRMeetingUserSubregionManager.instance.IsCastScreenRegion(currentRegionId) ? now : 0f;
            stayGardenRegionStartTime = VRMeetingUserSubregionManager.instance.IsSpatialVoiceRegion(currentRegionId) ? now : 0f;
        }

        /// <summary>The time in the presentation and the garden regions since the last call.</summary>
        private void CalculateStaySubregionDuration(out float stayPresentationRegionTime, out float stayGardenRegionTime)
        {
            float now = Time.realtimeSinceStartup;
            // Total plus the open stay; for example, total 40, start 200 and now 260 give 100.
            // Both fields then go to 0.
            stayPresentationRegionTime = stayPresentationRegionTotalTime + (stayPresentationRegionStartTime != 0f ? now - stayPresentationRegionStartTime : 0f);
            stayGardenRegionTime = stayGardenRegionTotalTime + (stayGardenRegionStartTime != 0f ? now - stayGardenRegionStartTime : 0f);
            stayPresentationRegionTotalTime = stayGardenRegionTotalTime = 0f;
            stayPresentationRegionStartTime = stayGardenRegionStartTime = 0f;
        }

        /// <summary>In the user's own office, adds the time in the current region to that region's.</summary>
        private void CalculateStaySubregionDurationOfPersonalOffice()
        {
            float start;
            // Adds nothing outside the user's own office, or when the current region has no open
            // start.
            if (!IsCurrentRoomMyHome() || !stayRegionStartTimeDictionary.TryGetValue(currentRegionId, out start))
            {
                return;
            }
            stayRegionDurationDictionary.TryGetValue(currentRegionId, out float duration);
            // A missing duration reads as 0; for example, 10 so far, entered at 50, now 80 stores
            // 40. Removing the start keeps the span from being added twice.
            stayRegionDurationDictionary[currentRegionId] = duration + Time.realtimeSinceStartup - start;
            stayRegionStartTimeDictionary.Remove(currentRegionId);
        }

        private void SendRegionTimeSpent()
        {
            // Each session total is sent once, then zeroed.
            SendEvent("region_time_spent", new { presentationSeconds = stayPresentationRegionTotalTimeASession, gardenSeconds = stayGardenRegionTotalTimeASession });
            stayPresentationRegionTotalTimeASession = stayGardenRegionTotalTimeASession = 0f;
        }
        #endregion

        #region Times of music, teleport spots, shared models, big screens and desktops
        // Handlers of events that this fragment does not hold record these times; nothing is recorded, so nothing is sent.
        private void StopPlayMusicTime(string musicName)
        {
        }

        private void SendPlayMusicTime()
        {
        }

        private void StopStayTeleportSpotTime()
        {
        }

        private void SendStayTeleportSpotTime()
        {
        }

        private void StopAllShare3DModelTime()
        {
        }

        private void SendAllUnshare3DModel()
        {
        }

        private void StopAndSendAllUnshareToBigScreenTimeTALRATIX()
        {
        }

        private void StopAndSendAllMakeContentPrivateTimeTALRATIX()
        {
        }

        private void StopAndSendAllReceiveContentTimeTALRATIX()
        {
        }

        private void HandleStopRemoteDesktopStreamingAndTime()
        {
        }
        #endregion

        #region Telemetry events
        private void SendUserLocation(string cityName)
        {
            SendEvent("user_location", new { city = cityName });
        }

        private void SendFirstTeleport(float secondsSinceSpawn)
        {
            SendEvent("first_teleport", new { seconds = secondsSinceSpawn });
        }

        private void SendStartTeleport()
        {
            SendEvent("start_teleport", new { room = GetRoomToken() });
        }

        private void SendAvatarData()
        {
            SendEvent("avatar", new { avatar = currentAvatar, platform = GetPlatformWithOutDof() });
        }

        private void SendClothesData()
        {
            SendEvent("clothes", new { suitType = currentSuitType, suitColor = currentSuitColor, shirtColor = currentShirtColor, shirtPattern = currentShirtPattern });
        }

        private void SendLeaveRoomCause(string platform, string cause)
        {
            // The session's lobby time goes with the cause; that total is not reset here.
            SendEvent("leave_room_cause", new { platform, cause, lobbySeconds = stayLobbyTotalTimeASession });
        }

        private void SendAvatarPoseDuration(float avatarPoseSeconds, float roomSeconds)
        {
            // page is the member's name, for example VR_Page_Scene_Lobby, the initial page.
            SendEvent("avatar_pose_duration", new { avatarPoseSeconds, roomSeconds, page = currentFunnelPage.ToString() });
        }
        #endregion
    }
}
