using System.Collections.Generic;
using System.Linq;
using CommonComponent;
using Tests.FriendGraph;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using VRMeeting.Altatro.Dashboard;
using VRMeeting.Altatro.Events;
using VRMeeting.AltatroHomeUI.Events;
using VRMeeting.Notification;
using Xunit;
using static Tests.FriendGraph.FriendGraphScene;

namespace Tests.Assets
{
    /// <summary>AB14: joining a session by its ID and code, typed on the keyboard, checked by the backend's dynamic-session service.</summary>
    public class JoinSessionTests : AssetsScene, IClassFixture<FriendGraphBackend>
    {
        private const string Panel = "Canvas/AltatroCalendarInputJoinSession/";
        private const string Keys = "AssetsManagers/InRoomKeyboardMenu/KeyboardMenu/";

        public JoinSessionTests(FriendGraphBackend backend) : base(backend)
        {
        }

        /// <summary>Opens the panel, types the ID and the code on the keyboard and presses Join; runs until the answer.</summary>
        private string Join(string sessionId, string sessionCode)
        {
            lock (Logs)
            {
                Logs.Clear();
            }
            List<string> commands = new List<string> { "click Canvas/Launcher/JoinSession" };
            foreach ((string input, string text) in new[] { ("SessionId", sessionId), ("SessionCode", sessionCode) })
            {
                commands.Add("click " + Panel + input);
                foreach (char c in text)
                {
                    commands.AddRange(char.IsDigit(c)
                        ? new[] { "click " + Keys + "MarkPage", "click " + Keys + "Marks/" + c, "click " + Keys + "AlphabetPage" }
                        : new[] { "click " + Keys + "Alphabet/" + c });
                }
                commands.Add("click " + Keys + "Enter");
            }
            commands.Add("click " + Panel + "Join");
            string output = Do(commands.ToArray());
            Player.RunUntil(() => Logged("[OnCheckJoinSessionComplete]") || !Player.FindPath(Panel.TrimEnd('/')).gameObject.activeSelf, 10f);
            return output;
        }

        private static string ErrorText => Player.FindPath(Panel + "Error").GetComponent<TMP_Text>().text;

        [Fact]
        public void AB14_ARunningSessionOpensItsPortal()
        {
            List<AltatroUseSuperAppPortalTransitToOtherRoomEvent> portals = new List<AltatroUseSuperAppPortalTransitToOtherRoomEvent>();
            int hidden = 0;
            EventBus.StartListeningEvent<AltatroUseSuperAppPortalTransitToOtherRoomEvent>(portals.Add);
            EventBus.StartListeningEvent<HideAgendaEvent>(e => hidden++);
            EventBus.StartListeningEvent<HideDashboardEvent>(e => hidden++);

            Assert.DoesNotContain("error", Join("246810", "join1"));
            AltatroUseSuperAppPortalTransitToOtherRoomEvent portal = Assert.Single(portals);
            Assert.Equal(("room-standup", "spc-standup", "join1", "MeetingRoom"),
                (portal.portalModel.RoomId, portal.portalModel.RoomToken, portal.portalModel.Password, portal.portalModel.sceneKey));
            Assert.Equal(2, hidden);
            Assert.False(Player.FindPath(Panel.TrimEnd('/')).gameObject.activeSelf);
        }

        [Fact]
        public void WrongExpiredOrNotYetStartedSessionsAreNotJoined()
        {
            List<CreateOmniCommonNotificationEvent> notifications = new List<CreateOmniCommonNotificationEvent>();
            int refreshed = 0;
            EventBus.StartListeningEvent<CreateOmniCommonNotificationEvent>(notifications.Add);
            EventBus.StartListeningEvent<RefreshCalendarEvent>(e => refreshed++);
            EventBus.StartListeningEvent<AltatroUseSuperAppPortalTransitToOtherRoomEvent>(e => Assert.Fail("joined"));

            Join("246810", "join2");
            Assert.Equal("The session ID or code is incorrect.", ErrorText);
            Join("112233", "host3");
            Assert.Equal("This session has expired.", ErrorText);
            Assert.Empty(notifications);

            Join("135790", "join2");
            Assert.Equal(OmniCommonNotificationView.NotificationIcon.Notice, Assert.Single(notifications).icon);
            Assert.Equal(1, refreshed);
            Assert.False(Player.FindPath(Panel.TrimEnd('/')).gameObject.activeSelf);
        }
    }
}
