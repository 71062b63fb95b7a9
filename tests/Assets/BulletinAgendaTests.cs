/*
 * Each test signs in to room 2002, clicks one of the sample custom scene's bulletins by its scene
 * path, waits for the room checks to appear in the log, and then reads the agenda's texts and
 * buttons by path. Every agenda path is a bulletin constant, then Agenda, then a child name, so
 * the constants must keep their slashes as written. Clicks go through Do as typed console
 * commands. Waits go through Player.RunUntil, which runs frames until the condition holds. The
 * class fixture's backend answers the web calls, and the base constructor points the scene at it
 * before the scene is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonComponent;
using Photon.Pun;
using Tests.FriendGraph;
using UnityEngine;
using UnityEngine.StandIn;
using VRMeeting.Altatro.Events;
using VRMeeting.Altatro.TALRATIX.Events;
using VRMeeting.Menu.InteractionMenu;
using Xunit;

namespace Tests.Assets
{
    /// <summary>VS16: a space bulletin of the sample custom scene opens the agenda of the space its tag names.</summary>
    public class BulletinAgendaTests : AssetsScene, IClassFixture<FriendGraphBackend>
    {
        private const string Lobby = "SampleCustomScene/AltatroBulletin(Clone)";
        private const string Standup = "SampleCustomScene/SecondFloor/StandupPortal/AltatroBulletin(Clone)";
        private const string Board = "SampleCustomScene/SecondFloor/BoardRoomPortal/AltatroBulletin(Clone)";
        /// <summary>
        /// Starts and ends with a slash so that bulletin + Agenda + child forms one path;
        /// TrimEnd('/') later drops the last slash to name the agenda object itself.
        /// </summary>
        private const string Agenda = "/AltatroBulletinAgenda(Clone)/";

        /// <summary>
        /// The shared fixture backend goes to the base constructor, which sets the scene's backend
        /// URL before BuildScene.
        /// </summary>
        public BulletinAgendaTests(FriendGraphBackend backend) : base(backend)
        {
        }

        /// <summary>Signs in to the building's room (its scene loads), presses the bulletin and runs until the agenda has its answers.</summary>
        private void OpenAgenda(string user, string bulletin, string lastAnswer)
        {
            // Room 2002 with password abcd is the room whose scene holds the bulletins; the test
            // stops here if the sign-in fails.
            Assert.True(SignIn(user, "2002", "abcd"));
            Do("click " + bulletin);
            // Both lines must be logged: the lock check and the answer given by the caller, which
            // differs by space type (persistent spaces log CheckUserVaildForRoom, the dynamic one
            // logs OnCheckValidationSuccess).
            Assert.True(Player.RunUntil(() => Logged("[CheckMeetingRoomLockedSuccess]") && Logged(lastAnswer)));
        }

        [Fact]
        public void VS16_ThePersistentSpacesAgendaPagesItsVersionsListsItsOwnersAndEntersAfterAsking()
        {
            OpenAgenda("alice", Lobby, "[CheckUserVaildForRoom]: Persistent space");
            string agenda = Lobby + Agenda;

            // The four texts are compared as one tuple, so a failure shows all of them at once.
            Assert.Equal(("Lobby", "Persistent room", "version 1", "Available"), (Text(agenda + "RoomName"), Text(agenda + "RoomType"), Text(agenda + "RoomVersion"), Text(agenda + "Empty")));
            Assert.Equal(DateTime.Now.ToString("yyyy/MM/dd"), Text(agenda + "Date"));
            Assert.True(Find<InteractButton>(agenda + "Enter").IsEnable);
            // The first page of a persistent space shows neither CreateSession nor Prev.
            Assert.False(IsActive(agenda + "CreateSession") || IsActive(agenda + "Prev"));
            Do("click " + agenda + "Next");
            // The Lobby has two versions: after Next, page 2 is the last one, so Next hides and
            // Prev shows.
            Assert.Equal("version 2", Text(agenda + "RoomVersion"));
            Assert.True(IsActive(agenda + "Pages/Page2/Highlight") && IsActive(agenda + "Prev") && !IsActive(agenda + "Next"));

            Do("click " + agenda + "Owners");
            // The owners dialog fills in later, so the test waits for its title, which carries the
            // owner count in parentheses.
            Assert.True(Player.RunUntil(() => Text(agenda + "OwnersDialog/Title") == "Space owners(1)"));
            Assert.Equal("Alice", Text(agenda + "OwnersDialog/Owners/Owner(Clone)/Name"));

            // Recording starts before Enter so that the portal event raised by Confirm is caught.
            List<AltatroUseSuperAppPortalTransitToOtherRoomEvent> portals = Record<AltatroUseSuperAppPortalTransitToOtherRoomEvent>();
            Do("click " + agenda + "Enter");
            Assert.True(Player.RunUntil(() => IsActive(agenda + "AskEnterDialog")));
            Assert.Equal("Enter Lobby?", Text(agenda + "AskEnterDialog/Title"));
            // DontShow is ticked before Confirm; because of this, the second Enter below raises a
            // portal event without the ask dialog.
            Do("click " + agenda + "AskEnterDialog/DontShow", "click " + agenda + "AskEnterDialog/Confirm");
            // One frame lets the confirmation raise its event.
            Player.Step();
            // Assert.Single fails unless exactly one portal event was raised; its token names
            // version 2, the page that was showing.
            Assert.Equal("spc-lobby2", Assert.Single(portals).portalModel.RoomToken);
            // Entering destroys the agenda.
            Assert.Null(Player.FindPath(agenda.TrimEnd('/')));
            // the user is in the version's room, its scene loaded anew with its bulletin
            Assert.True(Player.RunUntil(() => PhotonNetwork.CurrentRoom?.Name == "room-lobby2" && IsActive(Lobby), 10f));

            // The reloaded Lobby bulletin opens a fresh agenda, and DontShow still holds for it.
            Do("click " + Lobby);
            Assert.True(Player.RunUntil(() => IsActive(agenda + "Enter")));
            Do("click " + agenda + "Enter");
            Assert.True(Player.RunUntil(() => portals.Count == 2));
            // The second Enter raises the portal event directly, with no ask dialog created.
            Assert.Null(Player.FindPath(agenda + "AskEnterDialog"));
        }

        [Fact]
        public void TheDynamicSpacesAgendaListsTodaysSessionsAndOffersANewSessionToMembers()
        {
            // Stand-up is a dynamic space, so its validation answer differs from the persistent
            // ones.
            OpenAgenda("alice", Standup, "[OnCheckValidationSuccess]");
            // Session items arrive after the validation, so they have their own wait.
            Assert.True(Player.RunUntil(() => IsActive(Standup + Agenda + "Agenda/Item(Clone)")));
            string agenda = Standup + Agenda;

            Assert.Equal(("Stand-up", "Session room"), (Text(agenda + "RoomName"), Text(agenda + "RoomType")));
            // Each item of today's sessions names its room.
            Assert.Equal("room-standup", Text(agenda + "Agenda/Item(Clone)/Room"));
            Assert.True(IsActive(agenda + "CreateSession"));
            List<TalratixShowCreateSessionUiEvent> created = Record<TalratixShowCreateSessionUiEvent>();
            Do("click " + agenda + "CreateSession");
            // The one recorded event carries the space's selected meeting data: its token,
            // organization and meeting type.
            Assert.Equal(("spc-standup", "org-1", "dynamic"), (created[0].sessionUiModel.SelectedOrgMeetingData.roomToken, created[0].sessionUiModel.SelectedOrgMeetingData.orgId, created[0].sessionUiModel.SelectedOrgMeetingData.orgMeetingType));
        }

        [Fact]
        public void ALockedSpaceCannotBeEntered()
        {
            // carol opens the board room's agenda, whose space is locked.
            OpenAgenda("carol", Board, "[CheckUserVaildForRoom]: Persistent space");
            Assert.False(Find<InteractButton>(Board + Agenda + "Enter").IsEnable);
            // A locked space shows its Enter button disabled, labeled Locked.
            Assert.Equal("Locked", Text(Board + Agenda + "Enter/Label"));
            // nor the Lobby, which carol has no permission to enter: its Enter tells her so
            Do("click " + Lobby);
            Assert.True(Player.RunUntil(() => IsActive(Lobby + Agenda + "Enter")));
            Do("click " + Lobby + Agenda + "Enter");
            // Pressing Enter without permission raises the common notification with its Warning
            // part active and the message text shown.
            Assert.True(Player.RunUntil(() => IsActive("AssetsManagers/OmniCommonNotification(Clone)/Warning") && Text("AssetsManagers/OmniCommonNotification(Clone)/Message") == "Permission required"));
        }
    }
}
