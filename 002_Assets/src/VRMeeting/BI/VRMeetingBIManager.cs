/*
 * Sends the app's BI events through the TelemetryManager base: each event has a name and, for
 * most, an anonymous object of its fields. Every event passed to AddContext gets the country code,
 * city, dynamic session id and destination organisation held in this class's fields. The setters
 * only store values, so an event carries whatever was set last. Before any setter runs, the
 * strings are empty and the session id is 0. Awake keeps the previous run's closed-unexpectedly
 * flag, and SetAppColosedUnexpectedlyInfo must run before SendEnterRoom for that flag to reach the
 * enter_room event.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Telemetry;

namespace VRMeeting.BI
{
    /// <summary>
    /// The app's BI events (app start, sign-in, entering and leaving rooms, teleports, the avatar, session time), each
    /// with the user's location, the room's dynamic session and its organisation as last set.
    /// </summary>
    public class VRMeetingBIManager : TelemetryManager
    {
        /// <summary>The PlayerPrefs key of whether the app runs (1) or was paused or left (0).</summary>
        public const string AppClosedUnexpectedlyKey = "AppClosedUnexpectedly";

        /// <summary>
        /// Set in Awake to the last instance that has awakened; null until one has.
        /// </summary>
        public static VRMeetingBIManager instance;

        private string countryCode = string.Empty;
        private string location = string.Empty;
        private long currentDynamicSessionId;
        private string destinationOrgId = string.Empty;
        private string destinationOrgName = string.Empty;
        /// <summary>
        /// Read once in Awake from PlayerPrefs, and 0 when the key is absent. It is held back until
        /// SetAppColosedUnexpectedlyInfo copies it into appClosedUnexpectedly.
        /// </summary>
        private int lastRunClosedUnexpectedly;
        private int appClosedUnexpectedly;

        private void Awake()
        {
            instance = this;
            lastRunClosedUnexpectedly = PlayerPrefs.GetInt(AppClosedUnexpectedlyKey, 0);
        }

        protected override void AddContext(JObject eventProperties)
        {
            // The JObject indexer overwrites any keys of the same name already in the event's
            // properties with the stored context.
            eventProperties["countryCode"] = countryCode;
            eventProperties["location"] = location;
            eventProperties["dynamicSessionId"] = currentDynamicSessionId;
            eventProperties["destinationOrgId"] = destinationOrgId;
            eventProperties["destinationOrgName"] = destinationOrgName;
        }

        public void SetCountryCode(string code)
        {
            countryCode = code;
        }

        public void SetLocation(string city)
        {
            location = city;
        }

        public void SetCurrentDynamicSessionId(long sessionId)
        {
            currentDynamicSessionId = sessionId;
        }

        public void SetDestinationOrgIdAndName(string orgId, string orgName)
        {
            destinationOrgId = orgId;
            destinationOrgName = orgName;
        }

        /// <summary>Tells the next room entry whether the app's last run ended while running (not paused or left).</summary>
        public void SetAppColosedUnexpectedlyInfo()
        {
            // Until this runs, enter_room reports 0. Calling it again copies the same value read
            // in Awake, since nothing here reads the key again.
            appClosedUnexpectedly = lastRunClosedUnexpectedly;
        }

        public void SendAppStart()
        {
            SendEvent("app_start");
        }

        public void SendSignIn()
        {
            SendEvent("sign_in");
        }

        public void SendUserType(bool isFirstTimeUser)
        {
            // The anonymous object's member takes the argument's name, here isFirstTimeUser.
            SendEvent("user_type", new { isFirstTimeUser });
        }

        public void SendUserLocation(string country, string city)
        {
            SendEvent("user_location", new { country, city });
        }

        public void SendEnterRoom(TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod inputRoomInfoMethod)
        {
            // The method goes out as its enum member's name string, not as its number.
            SendEvent("enter_room", new { inputRoomInfoMethod = inputRoomInfoMethod.ToString(), appClosedUnexpectedly });
        }

        public void SendRoomUserNumber(int userNumber)
        {
            SendEvent("room_user_number", new { userNumber });
        }

        public void SendAvatarData(string avatar, string suitType, string suitColor, string shirtColor, string shirtPattern)
        {
            SendEvent("avatar", new { avatar, suitType, suitColor, shirtColor, shirtPattern });
        }

        public void SendTeleport(bool isRotation)
        {
            SendEvent("teleport", new { isRotation });
        }

        public void SendLeaveRoom(string leaveCause, int avatarPoseMilliseconds, int roomAvatarPoseMilliseconds, string customScene, int presentationRegionSeconds, int gardenRegionSeconds)
        {
            SendEvent("leave_room", new { leaveCause, avatarPoseMilliseconds, roomAvatarPoseMilliseconds, customScene, presentationRegionSeconds, gardenRegionSeconds });
        }

        public void SendSessionTime(long sessionSeconds)
        {
            SendEvent("session_time", new { sessionSeconds });
        }

        public void OnApplicationPauseHandler(bool pauseStatus)
        {
            // true (pausing) sends app_pause and false (resuming) sends app_resume.
            SendEvent(pauseStatus ? "app_pause" : "app_resume");
        }
    }
}
