/*
 * Records telemetry and BI events across the app's lifecycle: pause and resume, session-state
 * transitions, teleporting, user location, and entering and leaving rooms. Durations are measured
 * with Time.realtimeSinceStartup. A start time of 0 means no interval is open, and stopping an
 * interval adds its elapsed time to a running total. Joining a room that is not a personal office
 * starts a coroutine that runs three asynchronous lookups in order: org meeting data, the current
 * dynamic session with an invitation check, and the destination org name. Each lookup sets a busy
 * flag that the coroutine waits on. Leaving a room, or pausing the app, stops the open timers,
 * sends their totals and clears the room-specific state.
 */
using CommonComponent;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using TriLibCore.Extensions;
using UnityEngine;
using UnityEngine.SceneManagement;
using VRAvatar;
using VRMeeting;
using VRMeeting.BI;
using VRMeeting.Character;
using VRMeeting.Data;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.AvatarEvents;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.MultiplayerAudio;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.TeleportEvents;
using VRMeeting.Events.TalratixOrgMeetingEvents;
using VRMeeting.Menu;
using VRMeeting.Multiplayer;
using VRMeeting.MultiplayerAudio;
using VRMeeting.RemoteDesktop;
using VRMeeting.Session;
using VRMeeting.SessionState;
using VRMeeting.TimeUtils;
using VRMeeting.UnityPortal.VRMeetingSharableContent;
using VRMeeting.UserGeneratedContent;
using VRMeeting.Users;
using VRMeeting.Altatro;
using VRMeeting.Altatro.CAdapt;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.TALRATIX;
using VRMeeting.Altatro.TALRATIX.OMC;
using VRMeeting.Altatro.TALRATIX.UOM;

// Singleton manager to manage all telemetry.
namespace VRMeeting.Telemetry
{
    public partial class VRMeetingTelemetryManager : TelemetryManager
    {
        /// <summary>
        /// pauseStatus is true on pause and false on resume. Pausing closes open intervals into
        /// their totals and sends the results, and resuming restarts the start times so that the
        /// time spent paused is never counted.
        /// </summary>
        private void OnApplicationPauseHandler(bool pauseStatus)
        {
            Debug.Log("[VRMeetingTelemetryManager][OnApplicationPauseHandler] Pause: " + pauseStatus);

            // Inside a meeting, this branch handles avatar pose, subregion, remote desktop and
            // room-usage timing. Any other state only handles the lobby timer below.
            if (VRMeetingStateManager.instance.GetCurStateId() == (int)SessionState.States.InMeeting)
            {
                // Avatar pose.
                if (pauseStatus && previousAvatarPoseState != AvatarPoseState.Free && avatarPoseStartTime.ContainsKey(previousAvatarPoseState))
                {
                    // Adds the interval of the pose held at pause to that pose's total. For
                    // example, a start of 100.0 s and a pause at 130.5 s add 30.5 s, or create the
                    // entry with 30.5 s if the pose had no total yet.
                    if (avatarPoseTotalTime.ContainsKey(previousAvatarPoseState))
                    {
                        avatarPoseTotalTime[previousAvatarPoseState] += Time.realtimeSinceStartup - avatarPoseStartTime[previousAvatarPoseState];
                    }
                    else
                    {
                        avatarPoseTotalTime.Add(previousAvatarPoseState, Time.realtimeSinceStartup - avatarPoseStartTime[previousAvatarPoseState]);
                    }

                    // The start is zeroed so this interval cannot be added a second time.
                    avatarPoseStartTime[previousAvatarPoseState] = 0f;
                }

                // All pose start times are discarded on both pause and resume, so no pose interval
                // ever spans the pause.
                if (avatarPoseStartTime.Count > 0)
                {
                    Debug.Log("[VRMeetingTelemetryManager][OnApplicationPauseHandler] Reset avatar pose start time.");
                    avatarPoseStartTime = new Dictionary<AvatarPoseState, float>();
                }

                // With the state set to Free, the accumulation above is skipped until
                // previousAvatarPoseState is set to a timed pose again.
                previousAvatarPoseState = AvatarPoseState.Free;

                // Stay subregion.
                if (pauseStatus)
                {
                    // The home room keeps per-region times in its own helper. The presentation and
                    // garden totals below apply only to rooms that are not personal offices.
                    if (IsCurrentRoomMyHome())
                    {
                        Debug.Log("[VRMeetingTelemetryManager][OnApplicationPauseHandler] Save stay region time for personal office.");
                        CalculateStaySubregionDurationOfPersonalOffice();
                    }

                    // Only cast-screen and spatial-voice regions are timed here. The start times
                    // are not zeroed on pause because resume overwrites them below.
                    if (!IsCurrentRoomPersonalOffice() && !string.IsNullOrEmpty(currentRegionId))
                    {
                        if (VRMeetingUserSubregionManager.instance.IsCastScreenRegion(currentRegionId))
                        {
                            if (stayPresentationRegionStartTime != 0f)
                            {
                                stayPresentationRegionTotalTime += Time.realtimeSinceStartup - stayPresentationRegionStartTime;
                            }
                        }
                        else if (VRMeetingUserSubregionManager.instance.IsSpatialVoiceRegion(currentRegionId))
                        {
                            if (stayGardenRegionStartTime != 0f)
                            {
                                stayGardenRegionTotalTime += Time.realtimeSinceStartup - stayGardenRegionStartTime;
                            }
                        }
                    }
                }
                else
                {
                    // On resume, the current region's start time is set to now, so the per-region
                    // stay in the home room resumes without the paused span.
                    if (IsCurrentRoomMyHome() && !string.IsNullOrEmpty(currentRegionId))
                    {
                        Debug.Log("[VRMeetingTelemetryManager][OnApplicationPauseHandler] Set stay region start time for personal office.");
                        if (stayRegionStartTimeDictionary.ContainsKey(currentRegionId))
                        {
                            stayRegionStartTimeDictionary[currentRegionId] = Time.realtimeSinceStartup;
                        }
                        else
                        {
                            stayRegionStartTimeDictionary.Add(currentRegionId, Time.realtimeSinceStartup);
                        }
                    }

                    if (!IsCurrentRoomPersonalOffice())
                    {
                        // Both starts are cleared first so that at most one of presentation or
                        // garden is timing after resume. If the current region is neither kind,
                        // both stay 0 and nothing accrues.
                        stayPresentationRegionStartTime = 0f;
                        stayGardenRegionStartTime = 0f;

                        if (VRMeetingUserSubregionManager.instance.IsCastScreenRegion(currentRegionId))
                        {
                            stayPresentationRegionStartTime = Time.realtimeSinceStartup;
                        }
                        else if (VRMeetingUserSubregionManager.instance.IsSpatialVoiceRegion(currentRegionId))
                        {
                            stayGardenRegionStartTime = Time.realtimeSinceStartup;
                        }
                    }
                }

                // On pause, remote desktop streaming and room usage are closed.
                if (pauseStatus)
                {
                    HandleStopRemoteDesktopStreamingAndTime();
                }

                if (pauseStatus)
                {
                    HandleStopUsingRoom();
                }
                else
                {
                    // Resume repeats the dynamic session lookup, which first resets the BI session
                    // id to 0 and sets it again only if the user is valid for a current session.
                    Debug.Log("[VRMeetingTelemetryManager][OnApplicationPauseHandler] Retrieve dynamic session id when resume.");
                    GetOneDayDynamicSessionsOfCurDynamicSpace();
                }
            }
            else
            {
                // In lobby
                if (pauseStatus)
                {
                    // Lobby time accrues only while stayLobbyStartTime is nonzero. Zeroing it
                    // after adding means that a second pause without a resume adds nothing.
                    if (stayLobbyStartTime != 0f)
                    {
                        stayLobbyTotalTimeASession += Time.realtimeSinceStartup - stayLobbyStartTime;
                        stayLobbyStartTime = 0f;
                    }
                }
                else
                {
                    // Resume in the lobby reopens the interval at now.
                    stayLobbyStartTime = Time.realtimeSinceStartup;
                }
            }

            // This flush runs whatever the session state is. Music, teleport-spot, shared 3D model
            // and TALRATIX content timers are stopped and their totals sent.
            if (pauseStatus)
            {
                if (!string.IsNullOrEmpty(currentMusicName))
                {
                    StopPlayMusicTime(currentMusicName);
                }
                SendPlayMusicTime();

                StopStayTeleportSpotTime();
                SendStayTeleportSpotTime();

                StopAllShare3DModelTime();
                SendAllUnshare3DModel();

                StopAndSendAllUnshareToBigScreenTimeTALRATIX();
                StopAndSendAllMakeContentPrivateTimeTALRATIX();
                StopAndSendAllReceiveContentTimeTALRATIX();

                // For resume and start, unexpectedly closed app is true.
                SetAppColosedUnexpectedly(0);

                // The session duration is the time since the timestamp taken at the last resume. A
                // startSessionTimestamp of 0 means none was recorded, so nothing is sent. For
                // example, 1,060,000 minus 1,000,000 sends 60,000 in GetCurTimeStamp's units.
                if (startSessionTimestamp != 0)
                {
                    long sessionDuration = TimeUtility.GetCurTimeStamp() - startSessionTimestamp;
                    VRMeetingBIManager.instance.SendSessionTime(sessionDuration);
                }
            }
            else
            {
                // Resume starts a new session-time interval and sets the unexpected-close marker
                // back to 1. Pause sets the marker to 0.
                startSessionTimestamp = TimeUtility.GetCurTimeStamp();
                SetAppColosedUnexpectedly(1);
            }

            // The BI manager is notified last, after every send above.
            VRMeetingBIManager.instance.OnApplicationPauseHandler(pauseStatus);
        }

        private void Update()
        {
        }

        private void OnInputFocusChanged(InputFocusChangedEvent theEvent)
        {
        }

        /// <summary>
        /// Writes the same marker value, 1, that is written on resume and on entering the Initial
        /// state.
        /// </summary>
        private void DelaySetAppColosedUnexpectedlyTrue()
        {
            Debug.Log("[VRMeetingTelemetryManager][DelaySetAppColosedUnexpectedlyTrue]");
            SetAppColosedUnexpectedly(1);
        }

        /// <summary>
        /// Polls once per frame until the IP data exists and reports IsInited. It then sends the
        /// country and city to BI and telemetry once and ends. If the data never initializes, the
        /// coroutine keeps polling.
        /// </summary>
        private IEnumerator CheckUserLocationReady()
        {
            while (true)
            {
                if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.IPData != null && VRMeetingDataManager.instance.IPData.IsInited)
                {
                    VRMeetingBIManager.instance.SetCountryCode(VRMeetingDataManager.instance.IPData.CountryCode);
                    VRMeetingBIManager.instance.SetLocation(VRMeetingDataManager.instance.IPData.CityName);

                    SendUserLocation(VRMeetingDataManager.instance.IPData.CityName);
                    VRMeetingBIManager.instance.SendUserLocation(VRMeetingDataManager.instance.IPData.CountryCode, VRMeetingDataManager.instance.IPData.CityName);

                    yield break;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Builds a platform label from the headset device enum name and appends _3Dof or _6Dof
        /// according to the controller tracking method. Any other tracking method gets no suffix,
        /// and missing user data gives an empty string. HandleLeaveRoom compares this label against
        /// "Pure" and "NotDefined".
        /// </summary>
        private string GetPlatform()
        {
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null)
            {
                string retVal = VRMeetingDataManager.instance.UsersData.Me.HeadSetDevice.ToString();

                if (VRMeetingDataManager.instance.UsersData.Me.ControllerTrackingMethod == UserDeviceTrackingMethod.Track3Dof)
                {
                    retVal += "_3Dof";
                }
                else if (VRMeetingDataManager.instance.UsersData.Me.ControllerTrackingMethod == UserDeviceTrackingMethod.Track6Dof)
                {
                    retVal += "_6Dof";
                }

                return retVal;
            }

            return string.Empty;
        }

        /// <summary>
        /// Same label with no tracking suffix, so one headset reports the same value whatever its
        /// controller mode.
        /// </summary>
        private string GetPlatformWithOutDof()
        {
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null)
            {
                string retVal = VRMeetingDataManager.instance.UsersData.Me.HeadSetDevice.ToString();

                return retVal;
            }

            return string.Empty;
        }

        private void OnFirstTimeCreateSelfAvatar(FirstTimeCreateSelfAvatarEvent theEvent)
        {
            // This start time lets the first teleport after the avatar is created report its
            // delay.
            userSpawnTime = Time.realtimeSinceStartup;
        }

        private void OnStartTeleporting(StartTeleportingEvent theEvent)
        {
            // Only the first teleport after each self-avatar creation sends the spawn-to-teleport
            // delay. Zeroing userSpawnTime suppresses it for later teleports, while every teleport
            // still sends the start-teleport events.
            if (userSpawnTime > 0)
            {
                SendFirstTeleport(Time.realtimeSinceStartup - userSpawnTime);
                userSpawnTime = 0;
            }

            SendStartTeleport();

            VRMeetingBIManager.instance.SendTeleport(theEvent.isRotation);
        }

        private void OnPlayerJoinRoom(PlayerJoinedRoomEvent theEvent)
        {
            // Only a join flagged as a device resume while already InMeeting restarts room usage
            // here. An ordinary join reaches HandleStartUsingRoom through DelayHandleJoinRoom.
            if (VRMeetingStateManager.instance.GetCurStateId() == (int)SessionState.States.InMeeting && theEvent.isDeviceResume)
            {
                HandleStartUsingRoom();
            }
        }

        #region Join Room

        private void OnLeaveRoomCause(LeaveRoomCauseEvent theEvent)
        {
            // The cause is held until HandleLeaveRoom turns it into a label. DelayHandleJoinRoom
            // resets it to Unknown after entering a room.
            leaveCause = theEvent.cause;
        }

        /// <summary>
        /// The target state picks the action: SceneLobby leaves the room, InMeeting joins it, LogIn
        /// sends sign-in and user type and opens the lobby timer, and Initial sends app start.
        /// Other states are ignored.
        /// </summary>
        private void TriggerStateChange(StateToChangeEvent theEvent)
        {
            if (theEvent.stateToTransit == (int)SessionState.States.SceneLobby)
            {
                HandleLeaveRoom();
            }
            else if (theEvent.stateToTransit == (int)SessionState.States.InMeeting)
            {
                HandleJoinRoom();
            }
            else if (theEvent.stateToTransit == (int)SessionState.States.LogIn)
            {
                VRMeetingBIManager.instance.SendSignIn();

                VRMeetingBIManager.instance.SendUserType(isFirstTimeUser);

                stayLobbyStartTime = Time.realtimeSinceStartup;
            }
            else if (theEvent.stateToTransit == (int)SessionState.States.Initial)
            {
                VRMeetingBIManager.instance.SendAppStart();
                // When enter initial, on start app, set app colosed unexpectedly 1
                SetAppColosedUnexpectedly(1);
            }
        }

        private void HandleJoinRoom()
        {
            var tempCurrentSelectedServerLocation = ManagerComponent<WebRequestManager>.Instance.GetCurrentSelectedLoginServerLocation();
            Debug.Log("[VRMeetingTelemetryManager][HandleJoinRoom] Current server: " + tempCurrentSelectedServerLocation);

            // The room data is copied first because the later lookups and the leave handling read
            // currentFileRoomData and its token.
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.SessionData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
            {
                SetFileRoomData(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData);
            }

            // Personal office rooms skip the delayed pipeline, so this method sends no enter-room
            // events for them.
            if (!IsCurrentRoomPersonalOffice())
            {
                // Delay handle join room because we need to wait for the room data and session data be ready.
                Debug.Log("[VRMeetingTelemetryManager][HandleJoinRoom] Delay to handle join room because waiting for preparing room and session data.");
                StartCoroutine(DelayHandleJoinRoom());
            }
        }

        private void RetrieveTALRATIXRoomAndSessionData()
        {
            Debug.Log("[VRMeetingTelemetryManager][RetrieveTALRATIXRoomAndSessionData]");
            // Both lookups start together here, unlike DelayHandleJoinRoom, which waits for each
            // one before starting the next.
            WaitOrgMeetingData();
            GetOneDayDynamicSessionsOfCurDynamicSpace();
        }

        private void WaitOrgMeetingData()
        {
            Debug.Log("[VRMeetingTelemetryManager][WaitOrgMeetingData]");
            // The flag is set before the coroutine starts so that a WaitUntil checked right after
            // this call sees it as busy.
            isRetrievingOrgMeetingData = true;
            StopCoroutine(WaitOrgMeetingDataCoroutine());
            StartCoroutine(WaitOrgMeetingDataCoroutine());
        }

        private IEnumerator WaitOrgMeetingDataCoroutine()
        {
            float timer = 0;
            // Waits up to about 3 seconds, measured in summed frame deltaTime, for org meeting
            // data for the room token.
            while (ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.GetOrgMeetingData(currentFileRoomData.token) == null && timer < 3f)
            {
                timer += Time.deltaTime;

                yield return null;
            }

            if (ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.GetOrgMeetingData(currentFileRoomData.token) == null)
            {
                Debug.Log("[VRMeetingTelemetryManager][WaitOrgMeetingDataCoroutine] Get org meeting data timeout.");
            }
            else
            {
                Debug.Log("[VRMeetingTelemetryManager][WaitOrgMeetingDataCoroutine] Got org meeting data");
            }

            // The flag is cleared on both success and timeout, so a waiter continues even when no
            // data arrived.
            isRetrievingOrgMeetingData = false;
        }

        #region Retrieve Dynamic Space Data

        public void GetOneDayDynamicSessionsOfCurDynamicSpace()
        {
            // The flag stays true until a terminal path clears it: a non-dynamic space, a request
            // or parse failure, no current session, or the end of the validation callbacks.
            isRetrievingMeetingSessionId = true;
            // Resetting the BI id to 0 first ensures that a session id from an earlier room or
            // lookup is not kept.
            VRMeetingBIManager.instance.SetCurrentDynamicSessionId(0);

            Debug.Log("[VRMeetingTelemetryManager][GetOneDayDynamicSessionsOfCurDynamicSpace][Enter]");

            if (!ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
            {
                Debug.Log("[VRMeetingTelemetryManager][GetOneDayDynamicSessionsOfCurDynamicSpace][Leave] Not dynamic space");
                isRetrievingMeetingSessionId = false;
                return;
            }

            RetrieveDynamicSessionTimePreiodInputModel input = new RetrieveDynamicSessionTimePreiodInputModel();
            // The window runs from five minutes before now to one day after, in UTC. The five
            // minutes back still catch a session that started just before the request.
            input.startTimestamp = TimeUtility.DateTimeToTimestamp(DateTime.UtcNow.AddMinutes(-5));
            input.endTimestamp = TimeUtility.DateTimeToTimestamp(DateTime.UtcNow.AddDays(1)); // retrieve sessions from now to 1 day after
            input.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

            VrMeetingWebServiceHelperForTalratixDynamicSession webServiceHelper = new VrMeetingWebServiceHelperForTalratixDynamicSession();
            // Both callbacks go through this class's handlers, which decide when
            // isRetrievingMeetingSessionId is cleared.
            webServiceHelper.RetrieveDynamicSessionTimePeriodRequest(input, (string inStr) => { OnRetrieveDynamicSessionTimePeriodComplete(inStr); }, 
                (string inErr) => { OnRetrieveDynamicSessionTimePeriodRequestFailed(inErr); });

            Debug.Log("[VRMeetingTelemetryManager][GetOneDayDynamicSessionsOfCurDynamicSpace][Leave]");
        }

        private void OnRetrieveDynamicSessionTimePeriodComplete(string inStr)
        {
            Debug.Log("[VRMeetingTelemetryManager][OnRetrieveDynamicSessionTimePeriodComplete][Enter]");

            DynamicSessionDataArray tempSessionsData = null;

            // A parse exception or a null result logs the raw response, clears the flag and leaves
            // the BI session id at 0.
            try
            {
                tempSessionsData = JsonUtility.FromJson<DynamicSessionDataArray>(inStr);
            }
            catch (Exception e)
            {
                Debug.LogError($"[VRMeetingTelemetryManager][OnRetrieveDynamicSessionTimePeriodComplete] Exception : {e.Message}, raw return data : {inStr}");
                isRetrievingMeetingSessionId = false;
                return;
            }

            if (tempSessionsData == null)
            {
                Debug.LogError($"[VRMeetingTelemetryManager][OnRetrieveDynamicSessionTimePeriodComplete] tempSessionsData is null, raw data : {inStr}");
                isRetrievingMeetingSessionId = false;
                return;
            }

            // The cache is rebuilt from scratch on each response. Dictionary.Add throws if one
            // response holds the same session id twice.
            cachedDynamicSessions.Clear();
            for (int i = 0; i < tempSessionsData.sessions.Length; ++i)
            {
                cachedDynamicSessions.Add(tempSessionsData.sessions[i].id, tempSessionsData.sessions[i]);
                Debug.Log($"[VRMeetingTelemetryManager][OnRetrieveDynamicSessionTimePeriodComplete] cache session : {tempSessionsData.sessions[i].id}");
            }

            bool isInSession = false;

            long curTimestamp = TimeUtility.GetCurTimeStamp();
            foreach (KeyValuePair<long, DynamicSessionData> kvp in cachedDynamicSessions)
            {
                Debug.Log($"[VRMeetingTelemetryManager][OnGetSessionsComplete] Check session : {kvp.Value.id}, start time : {kvp.Value.sessionStartTime}, end time : {kvp.Value.sessionEndTime}, cur time : {curTimestamp}");
                // A session is current when start <= now < end. For example, with start 100 and
                // end 200, now = 100 matches and now = 200 does not.
                if (curTimestamp >= kvp.Value.sessionStartTime && curTimestamp < kvp.Value.sessionEndTime)
                {
                    isInSession = true;

                    Debug.Log($"[VRMeetingTelemetryManager][OnGetSessionsComplete] Current session : {kvp.Value.id}, check user is invited or not");

                    // Each matching session overwrites curDynamicSessionData and sends its own
                    // validation request. With overlapping sessions, the validation reply reads
                    // whichever session was assigned last.
                    curDynamicSessionData = kvp.Value;

                    RetrieveUserValidationStatusInputModel input = new RetrieveUserValidationStatusInputModel();
                    input.sessionId = kvp.Value.id;

                    var webRequest = new VrMeetingWebServiceHelperForTalratixDynamicSession();
                    webRequest.RetrieveUserValidationOfDynamicSessionRequest(input, RetrieveUserValidationOfDynamicSessionComplete, RetrieveUserValidationOfDynamicSessionFailed);
                }
            }

            // With no current session the flag is cleared here. Otherwise it stays set until a
            // validation callback runs.
            if (!isInSession)
            {
                Debug.Log("[VRMeetingTelemetryManager][OnRetrieveDynamicSessionTimePeriodComplete] Not in session.");
                isRetrievingMeetingSessionId = false;
            }

            Debug.Log("[VRMeetingTelemetryManager][OnRetrieveDynamicSessionTimePeriodComplete][Leave]");
        }

        private void OnRetrieveDynamicSessionTimePeriodRequestFailed(string inErr)
        {
            Debug.LogError($"[VRMeetingTelemetryManager][OnRetrieveDynamicSessionTimePeriodRequestFailed] inErr : {inErr}");
            isRetrievingMeetingSessionId = false;
        }

        private void RetrieveUserValidationOfDynamicSessionComplete(string inStr)
        {
            Debug.Log("[VRMeetingTelemetryManager][RetrieveUserValidationOfDynamicSessionComplete][Enter]");

            // Only the exact body "valid", JSON string quotes included, counts as invited. Any
            // other body leaves the BI session id at the 0 set at the start of the lookup.
            if (inStr == "\"valid\"")
            {
                if (curDynamicSessionData != null)
                {
                    Debug.Log("[VRMeetingTelemetryManager][RetrieveUserValidationOfDynamicSessionComplete] User is invited, set dynamic session id.");
                    VRMeetingBIManager.instance.SetCurrentDynamicSessionId(curDynamicSessionData.id);
                }
                else
                {
                    Debug.LogError("[VRMeetingTelemetryManager][RetrieveUserValidationOfDynamicSessionComplete] curDynamicSessionData is null.");
                }
            }
            else
            {
                Debug.Log("[VRMeetingTelemetryManager][RetrieveUserValidationOfDynamicSessionComplete] User is NOT invited");
            }

            // Cleared on every success path, which releases DelayHandleJoinRoom's second wait.
            isRetrievingMeetingSessionId = false;
            Debug.Log("[VRMeetingTelemetryManager][RetrieveUserValidationOfDynamicSessionComplete][Leave]");
        }

        private void RetrieveUserValidationOfDynamicSessionFailed(string inErr)
        {
            Debug.LogError($"[VRMeetingTelemetryManager][RetrieveUserValidationOfDynamicSessionFailed] Err : {inErr}");
            isRetrievingMeetingSessionId = false;
        }

        #endregion

        #region Destination Org Id and Name

        /// <summary>
        /// Needs the room data, a non-empty token and cached org meeting data. A missing piece logs
        /// an error, clears the flag and leaves the destination org unset.
        /// </summary>
        private void RetrieveDestinationOrgIdAndName()
        {
            Debug.Log("[VRMeetingTelemetryManager][RetrieveDestinationOrgIdAndName]");

            isRetrievingDestinationOrgIdAndName = true;

            if (currentFileRoomData == null)
            {
                Debug.LogError("[VRMeetingTelemetryManager][RetrieveDestinationOrgIdAndName] currentFileRoomData is null.");
                isRetrievingDestinationOrgIdAndName = false;
                return;
            }

            if (string.IsNullOrEmpty(currentFileRoomData.token))
            {
                Debug.LogError("[VRMeetingTelemetryManager][RetrieveDestinationOrgIdAndName] Room token is null.");
                isRetrievingDestinationOrgIdAndName = false;
                return;
            }

            var orgMeetingData = ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.GetOrgMeetingData(currentFileRoomData.token);
            if (orgMeetingData == null)
            {
                Debug.LogError("[VRMeetingTelemetryManager][RetrieveDestinationOrgIdAndName] Org meeting and type is null.");
                isRetrievingDestinationOrgIdAndName = false;
                return;
            }

            // The flag is cleared only inside a callback, so the wait in DelayHandleJoinRoom lasts
            // until GetOrgInfo replies.
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetOrgInfo(orgMeetingData.orgId,
                                                                        (orgInfo) =>
                                                                        {
                                                                            Debug.Log("[VRMeetingTelemetryManager][RetrieveDestinationOrgIdAndName][GetOrgInfo] Get org info completely.");
                                                                            VRMeetingBIManager.instance.SetDestinationOrgIdAndName(orgMeetingData.orgId, orgInfo.info.name);
                                                                            isRetrievingDestinationOrgIdAndName = false;
                                                                        },
                                                                        (inErr) =>
                                                                        {
                                                                            // A failed org info request still records the org
                                                                            // id, with an empty name.
                                                                            Debug.LogError($"[VRMeetingTelemetryManager][RetrieveDestinationOrgIdAndName][GetOrgInfo] Get org info Failed. {inErr}");
                                                                            VRMeetingBIManager.instance.SetDestinationOrgIdAndName(orgMeetingData.orgId, "");
                                                                            isRetrievingDestinationOrgIdAndName = false;
                                                                        });
        }

        #endregion

        /// <summary>
        /// The steps run strictly in order, each waiting on its own busy flag.
        /// RetrieveDestinationOrgIdAndName reads the org meeting data that the first step waited
        /// for.
        /// </summary>
        private IEnumerator DelayHandleJoinRoom()
        {
            Debug.Log("[VRMeetingTelemetryManager][DelayHandleJoinRoom].");

            WaitOrgMeetingData();
            yield return new WaitUntil(() => !isRetrievingOrgMeetingData);

            GetOneDayDynamicSessionsOfCurDynamicSpace();
            yield return new WaitUntil(() => !isRetrievingMeetingSessionId);

            RetrieveDestinationOrgIdAndName();
            yield return new WaitUntil(() => !isRetrievingDestinationOrgIdAndName);

            Debug.Log("[VRMeetingTelemetryManager][DelayHandleJoinRoom] Room and session data are retrieved.");

            currentFunnelPage = VRMeetingTelemetryDefinition.Funnel.VR_Page_Scene_Room;

            if (!IsCurrentRoomPersonalOffice())
            {
                Debug.Log("[VRMeetingTelemetryManager][DelayHandleJoinRoom] In TALRATIX space, send enter room event.");
                // The resource-usage enter-room event is sent only outside personal offices.
                ManagerComponent<VRMeetingResourceUsageManager>.Instance.SendEnterRoom(GetRoomToken());
            }

            VRMeetingBIManager.instance.SetAppColosedUnexpectedlyInfo();
            VRMeetingBIManager.instance.SendEnterRoom(inputRoomInfoMethod);
            VRMeetingBIManager.instance.SendRoomUserNumber(VRMeetingMultiplayerManager.instance.GetPlayerNumber());
            // The cause and the input method are reset after sending, so the next room entry does
            // not reuse this entry's values.
            leaveCause = LeaveRoomCauseEvent.LeaveRoomCause.Unknown;

            // Let next session for start using.
            inputRoomInfoMethod = TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod.Unknown;

            // Closes the lobby interval at room entry. For example, a lobby start at 50 s and
            // entry at 80 s add 30 s.
            stayLobbyTotalTimeASession += Time.realtimeSinceStartup - stayLobbyStartTime;
            stayLobbyStartTime = 0f;

            SendAvatarData();
            SendClothesData();

            VRMeetingBIManager.instance.SendAvatarData(currentAvatar,
                                                       currentSuitType,
                                                       currentSuitColor,
                                                       currentShirtColor,
                                                       currentShirtPattern);

            if (VRMeetingUserSubregionManager.instance != null)
            {
                // Records the region the user is in on arrival, so region timing starts without
                // waiting for a region change.
                HandleEnterSubregion(VRMeetingUserSubregionManager.instance.CurrentSelfRegion);
            }

            // Room usage starts only after all enter-room events have been sent.
            HandleStartUsingRoom();
        }

        #endregion

        private void HandleLeaveRoom()
        {
            Debug.Log("[VRMeetingTelemetryManager][HandleLeaveRoom] Leave cause: " + leaveCause);

            currentFunnelPage = VRMeetingTelemetryDefinition.Funnel.VR_Page_Scene_Lobby;

            string leaveCauseLabel = string.Empty;

            // Known causes map to label fields. Any other cause, including Unknown, is sent as its
            // enum name.
            switch (leaveCause)
            {
                case LeaveRoomCauseEvent.LeaveRoomCause.BeKicked:
                    leaveCauseLabel = labelLeaveRoomCauseBeKicked;
                    break;
                case LeaveRoomCauseEvent.LeaveRoomCause.CloseApp:
                    leaveCauseLabel = labelLeaveRoomCauseCloseApp;
                    break;
                case LeaveRoomCauseEvent.LeaveRoomCause.Disconnect:
                    leaveCauseLabel = labelLeaveRoomCauseDisconnect;
                    break;
                case LeaveRoomCauseEvent.LeaveRoomCause.VoiceDisconnect:
                    leaveCauseLabel = labelLeaveRoomCauseVoiceDisconnect;
                    break;
                case LeaveRoomCauseEvent.LeaveRoomCause.LeaveButton:
                    leaveCauseLabel = labelLeaveRoomCauseLeaveButton;
                    break;
                case LeaveRoomCauseEvent.LeaveRoomCause.NeedReLogin:
                    leaveCauseLabel = labelLeaveRoomCauseUserNeedRelogin;
                    break;
                case LeaveRoomCauseEvent.LeaveRoomCause.OwnerLeft:
                    leaveCauseLabel = labelLeaveRoomCauseOwnerLeft;
                    break;
                case LeaveRoomCauseEvent.LeaveRoomCause.OwnerDisconnect:
                    leaveCauseLabel = labelLeaveRoomCauseOwnerDisconnect;
                    break;
                case LeaveRoomCauseEvent.LeaveRoomCause.SuspendTimeOut:
                    leaveCauseLabel = labelLeaveRoomCauseSuspendTimeOut;
                    break;
                case LeaveRoomCauseEvent.LeaveRoomCause.Portal:
                    leaveCauseLabel = labelLeaveRoomCausePortal;
                    break;
                case LeaveRoomCauseEvent.LeaveRoomCause.Visit:
                    leaveCauseLabel = labelLeaveRoomCauseVisit;
                    break;
                case LeaveRoomCauseEvent.LeaveRoomCause.BeInvited:
                    leaveCauseLabel = labelLeaveRoomCauseBeInvited;
                    break;
                case LeaveRoomCauseEvent.LeaveRoomCause.SignOut:
                    leaveCauseLabel = labelLeaveRoomCauseSignOut;
                    break;
                default:
                    leaveCauseLabel = leaveCause.ToString();
                    break;
            }

            float avatarPoseTotalTimeASession = 0f;
            float roomAvatarPoseTotalTimeASession = 0f;
            // Pose durations are computed before the timers and room data are cleared further
            // down, since they depend on that state.
            CalculateAvatarPoseDuration(out avatarPoseTotalTimeASession, out roomAvatarPoseTotalTimeASession);

            float stayPresentationRegionTotalTimeASessionTemp = 0f;
            float stayGardenRegionTotalTimeASessionTemp = 0f;
            CalculateStaySubregionDuration(out stayPresentationRegionTotalTimeASessionTemp, out stayGardenRegionTotalTimeASessionTemp);

            // The per-session totals add up over every room visited in the session, while BI
            // receives only this room's values.
            stayGardenRegionTotalTimeASession += stayGardenRegionTotalTimeASessionTemp;
            stayPresentationRegionTotalTimeASession += stayPresentationRegionTotalTimeASessionTemp;

            // The lobby timer reopens at the moment of leaving, matching the transition to
            // SceneLobby.
            stayLobbyStartTime = Time.realtimeSinceStartup;

            SendLeaveRoomCause(GetPlatform(), leaveCauseLabel);

            // Pose-duration telemetry is skipped when the platform label starts with "Pure" or
            // equals "NotDefined". BI leave-room is sent on both branches.
            if (!GetPlatform().StartsWith("Pure") && GetPlatform() != "NotDefined")
            {
                SendAvatarPoseDuration(avatarPoseTotalTimeASession, roomAvatarPoseTotalTimeASession);
                // Pose seconds are converted to whole milliseconds, so 2.5 s becomes 2500.
                // Subregion seconds are truncated without scaling, so 12.9 becomes 12.
                VRMeetingBIManager.instance.SendLeaveRoom(leaveCauseLabel,
                                                          (int)(1000 * avatarPoseTotalTimeASession),
                                                          (int)(1000 * roomAvatarPoseTotalTimeASession),
                                                          currentFileRoomData.customScene,
                                                          (int)stayPresentationRegionTotalTimeASessionTemp,
                                                          (int)stayGardenRegionTotalTimeASessionTemp);
            }
            else
            {
                VRMeetingBIManager.instance.SendLeaveRoom(leaveCauseLabel,
                                                          (int)(1000 * avatarPoseTotalTimeASession),
                                                          (int)(1000 * roomAvatarPoseTotalTimeASession),
                                                          currentFileRoomData.customScene,
                                                          (int)stayPresentationRegionTotalTimeASessionTemp,
                                                          (int)stayGardenRegionTotalTimeASessionTemp);
            }

            // The same timer flush as on pause, plus remote desktop streaming, which pause handles
            // only inside a meeting.
            if (!string.IsNullOrEmpty(currentMusicName))
            {
                StopPlayMusicTime(currentMusicName);
            }

            SendPlayMusicTime();

            StopStayTeleportSpotTime();
            SendStayTeleportSpotTime();

            StopAllShare3DModelTime();
            SendAllUnshare3DModel();

            HandleStopRemoteDesktopStreamingAndTime();

            StopAndSendAllUnshareToBigScreenTimeTALRATIX();
            StopAndSendAllMakeContentPrivateTimeTALRATIX();
            StopAndSendAllReceiveContentTimeTALRATIX();

            HandleStopUsingRoom();

            // If the room is personal office, collect stay subregion duration here.
            CalculateStaySubregionDurationOfPersonalOffice();

            // Region time is sent only for rooms that are not personal offices.
            if (!IsCurrentRoomPersonalOffice())
            {
                SendRegionTimeSpent();
            }

            // Region tracking is cleared so the next room starts with no region and no stale
            // intervals.
            currentRegionId = "";
            stayRegionDurationDictionary.Clear();
            stayRegionStartTimeDictionary.Clear();

            CleanFileRoomData();

            // The BI session id and destination org are cleared, so events sent from the lobby
            // carry none of the old room's values.
            VRMeetingBIManager.instance.SetCurrentDynamicSessionId(0);
            VRMeetingBIManager.instance.SetDestinationOrgIdAndName("", "");
        }
    }
}
