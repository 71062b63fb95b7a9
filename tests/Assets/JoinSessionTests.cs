/*
 * Tests joining a dynamic session from the agenda of a building room's bulletin, with one
 * FriendGraphBackend shared by the class fixture. Before each test, the constructor signs carol
 * into room 2002 and opens the agenda. Join then fills in the join panel by clicking the in-room
 * keyboard key by key. Each test registers its own event bus listeners and checks the text that Do
 * returns, the panel's Error label and the notification view.
 */
using System.Collections.Generic;
using System.Linq;
using CommonComponent;
using Photon.Pun;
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
    /// <summary>
    /// AB14: joining a session by its ID and code in the join panel that a dynamic space's bulletin agenda opens for a
    /// non-member (carol, in the building's room), typed on the keyboard, checked by the backend's dynamic-session service.
    /// </summary>
    public class JoinSessionTests : AssetsScene, IClassFixture<FriendGraphBackend>
    {
        private const string Bulletin = "SampleCustomScene/SecondFloor/StandupPortal/AltatroBulletin(Clone)";
        private const string Agenda = Bulletin + "/AltatroBulletinAgenda(Clone)/";
        private const string Panel = Agenda + "JoinSession/";
        private const string Keys = "AssetsManagers/InRoomKeyboardMenu/KeyboardMenu/";

        /// <summary>
        /// Runs before every test. It waits for the agenda's validation log line and checks that
        /// the agenda does not offer CreateSession to carol.
        /// </summary>
        public JoinSessionTests(FriendGraphBackend backend) : base(backend)
        {
            Assert.True(SignIn("carol", "2002", "abcd"));
            Do("click " + Bulletin);
            Assert.True(Player.RunUntil(() => Logged("[OnCheckValidationSuccess]: bVaild: False"), 10f), "the agenda");
            Assert.False(IsActive(Agenda + "CreateSession"));
        }

        /// <summary>Presses the agenda's Enter (the panel opens), types the ID and the code on the keyboard and presses Join; runs until the answer.</summary>
        private string Join(string sessionId, string sessionCode)
        {
            // Logs is cleared under its lock, so the Logged checks below see only lines from this
            // join.
            lock (Logs)
            {
                Logs.Clear();
            }
            Do("click " + Agenda + "Enter");
            Assert.True(Player.RunUntil(() => Logged("open input dialogue"), 10f), "the join panel");
            List<string> commands = new List<string>();
            foreach ((string input, string text) in new[] { ("SessionId", sessionId), ("SessionCode", sessionCode) })
            {
                commands.Add("click " + Panel + input);
                foreach (char c in text)
                {
                    // Digits need the marks page. For "join1", the letters j, o, i, n are clicked
                    // directly, then MarkPage, Marks/1 and AlphabetPage, which leaves the keyboard
                    // on letters for the next character.
                    commands.AddRange(char.IsDigit(c)
                        ? new[] { "click " + Keys + "MarkPage", "click " + Keys + "Marks/" + c, "click " + Keys + "AlphabetPage" }
                        : new[] { "click " + Keys + "Alphabet/" + c });
                }
                // Enter is pressed after each field, before the next input or the Join button is
                // clicked.
                commands.Add("click " + Keys + "Enter");
            }
            commands.Add("click " + Panel + "Join");
            string output = Do(commands.ToArray());
            // Stops when the join check logs its completion or the panel closes; a timeout is not
            // asserted here, and tests check the outcome afterwards.
            Player.RunUntil(() => Logged("[OnCheckJoinSessionComplete]") || !IsActive(Panel.TrimEnd('/')), 10f);
            return output;
        }

        /// <summary>
        /// The text of the panel's Error label, which shows why a join was refused.
        /// </summary>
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
            Assert.Equal(("spc-standup", "room-standup", "join1"), (portal.portalModel.RoomToken, portal.sessionData.dynamicRoomId, portal.sessionData.dynamicRoomPartCode));
            // Joining hides the agenda and the dashboard, one event each, so two in total.
            Assert.Equal(2, hidden);
            Assert.False(IsActive(Panel.TrimEnd('/')));
            // carol leaves the building's room for the session's
            Assert.True(Player.RunUntil(() => PhotonNetwork.CurrentRoom?.Name == "room-standup" && IsActive("SampleCustomScene"), 10f));
            Assert.Equal("spc-standup", VRMeeting.VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token);
        }

        [Fact]
        public void WrongExpiredOrNotYetStartedSessionsAreNotJoined()
        {
            List<CreateOmniCommonNotificationEvent> notifications = new List<CreateOmniCommonNotificationEvent>();
            int refreshed = 0;
            EventBus.StartListeningEvent<CreateOmniCommonNotificationEvent>(notifications.Add);
            EventBus.StartListeningEvent<RefreshCalendarEvent>(e => refreshed++);
            // Any portal transit fails this test at once.
            EventBus.StartListeningEvent<AltatroUseSuperAppPortalTransitToOtherRoomEvent>(e => Assert.Fail("joined"));

            Join("246810", "join2");
            Assert.Equal("The session ID or code is incorrect.", ErrorText);
            Join("112233", "host3");
            Assert.Equal("This session has expired.", ErrorText);
            Assert.Empty(notifications);

            // Unlike the two refused joins above, which keep the panel open with an error text and
            // raise no notification, a session that has not started raises one Notice, refreshes
            // the calendar once and closes the panel.
            Join("135790", "join2");
            Assert.Equal(OmniCommonNotificationView.NotificationIcon.Notice, Assert.Single(notifications).icon);
            Assert.True(IsActive("AssetsManagers/OmniCommonNotification(Clone)/Notice") && Text("AssetsManagers/OmniCommonNotification(Clone)/Message") == "The session has not started yet.");
            Assert.Equal(1, refreshed);
            Assert.False(IsActive(Panel.TrimEnd('/')));
        }
    }
}
