using System.Linq;
using CommonComponent;
using Tests.FriendGraph;
using UnityEngine;
using UnityEngine.StandIn;
using VRMeeting;
using VRMeeting.Altatro.TALRATIX.OMC;
using VRMeeting.Events.TeleportEvents;
using VRMeeting.SessionState;
using Xunit;

namespace Tests.Assets
{
    /// <summary>
    /// Telemetry and BI (MS20) over the backend stand-in: the app's states as the start and the sign-in move them, a
    /// teleport and leaving the room (the control bar's Quit) reach the web service's telemetry route, entering a
    /// TALRATIX room the OMC's usage service.
    /// </summary>
    public class TelemetryTests : AssetsScene
    {
        private readonly FriendGraphBackend backend;

        /// <summary>
        /// Unlike the other classes, each test builds its own backend, so the event counts below
        /// start from an empty telemetry store.
        /// </summary>
        public TelemetryTests() : this(new FriendGraphBackend())
        {
        }

        private TelemetryTests(FriendGraphBackend backend) : base(backend)
        {
            this.backend = backend;
        }

        public override void Dispose()
        {
            // The scene is torn down before the backend it was built over.
            base.Dispose();
            backend.Dispose();
        }

        private static string[] EventNames(string source)
        {
            // The route answers with a bare JSON array, which JsonUtility cannot read at top
            // level, so it is wrapped as an object's "array" field. The source goes into the
            // request unescaped and must hold no quote.
            return JsonUtility.FromJson<Wrapper<TelemetryEvent>>("{ \"array\": " + Post("telemetry/events", "{\"source\":\"" + source + "\"}") + "}").array.Select(e => e.name).ToArray();
        }

        [System.Serializable]
        private class TelemetryEvent
        {
            public string name;
        }

        [Fact]
        public void AppStatesTeleportAndLeavingReachTheTelemetryAndUsageServices()
        {
            // The usage consent and the metrics service's token, which the program does not read at sign-in.
            VRMeetingDataManager.instance.UsersData.Me.HasSetApplicationUsageTracking = true;
            VRMeetingDataManager.instance.UsersData.Me.ApplicationUsageTrackingSetting = 1;
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.SetServiceToken("svc-usage");

            Assert.True(SignIn("alice", "1001", "1234"));
            // The sign-in's events are posted asynchronously; waiting for all six before comparing
            // keeps the check from seeing a partial list.
            Assert.True(Player.RunUntil(() => EventNames("VRMeetingBIManager").Length == 6, 10f));
            // Sorting the names makes the check independent of the order the events arrived in.
            Assert.Equal(new[] { "app_start", "avatar", "enter_room", "room_user_number", "sign_in", "user_type" }, EventNames("VRMeetingBIManager").OrderBy(n => n));
            Assert.Contains("\"destinationOrgName\":\"Northwind\"", Post("telemetry/events", "{\"name\":\"enter_room\"}"));
            Assert.True(Player.RunUntil(() => Logged("[VRMeetingVFBOMCManager][SendEnterRoom] onCompleted called."), 5f));

            EventBus.TriggerEvent(new StartTeleportingEvent(false));
            Do("click Canvas/Launcher/ViewerControlBar", "click Canvas/ViewerInRoomControlBar/Bar/Quit");
            // The teleport and the Quit add two BI events (6 to 8); the wait covers both services
            // at once.
            Assert.True(Player.RunUntil(() => EventNames("VRMeetingBIManager").Length == 8 && EventNames("VRMeetingTelemetryManager").Length == 8, 5f));
            Assert.Contains("\"leaveCause\":\"leave_button\"", Post("telemetry/events", "{\"name\":\"leave_room\"}"));
            Assert.Contains("teleport", EventNames("VRMeetingBIManager"));
            Assert.Equal(new[] { "avatar", "avatar_pose_duration", "clothes", "leave_room_cause", "region_time_spent", "start_teleport", "start_using_room", "stop_using_room" },
                EventNames("VRMeetingTelemetryManager").OrderBy(n => n));
            // Quit leaves the room for space choosing rather than closing the app.
            Assert.Equal((int)States.SPACE_CHOOSING, VRMeetingStateManager.instance.GetCurStateId());
        }
    }
}
