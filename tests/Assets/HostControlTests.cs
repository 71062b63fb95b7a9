/*
 * Tests host control of a meeting room end to end. Each test signs in through the scene's login
 * against a FriendGraphBackend, and sometimes adds a second Photon LoadBalancingClient as another
 * room member. It then drives the app with click commands and event bus triggers. Results are
 * checked through the backend's Post endpoints, recorded events, tablet button states and the
 * messages that the other member's client received. Until services that client on every tick, so
 * its incoming events reach otherGot, and OtherGot reads the latest one of a code. Only SignInWith
 * sets other, so tests that call SignIn alone leave it null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CommonComponent;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using Tests.FriendGraph;
using UnityEngine;
using VRMeeting;
using VRMeeting.Altatro.Events;
using VRMeeting.Altatro.Portal;
using VRMeeting.Events.Caption;
using VRMeeting.Events.HostControl;
using VRMeeting.HostControl;
using VRMeeting.Menu;
using VRMeeting.Notification;
using Xunit;
using Code = VRMeeting.Multiplayer.VRMeetingMultiplayerManager.MessageCode;
using Object = UnityEngine.Object;
using Player = UnityEngine.StandIn.Player;

namespace Tests.Assets
{
    /// <summary>
    /// Host control (MS10-MS13, MS27) after sign-in over the backend stand-in: the host's locks from the tablet's
    /// HostControl panel and what a member's tablet shows of them (MN3), the room's host code, co-hosts, owners and guests
    /// of the organisation's rooms, the dynamic session's hosts, the debug GUI's panels. The room's other member is a
    /// client of the in-process Photon room.
    /// </summary>
    public class HostControlTests : AssetsScene
    {
        private const string Tablet = "MainMenuDevice/MainMenu(Clone)";
        private const string Panel = "RolesAndPermissionsPanel(Clone)";
        private const string TranscribeMark = "Canvas/ViewerInRoomControlBar/Bar/SelfProfile/TranscribeIcon";
        /// <summary>
        /// The same backend handed to the base scene, kept here so Dispose can release it after the
        /// scene.
        /// </summary>
        private readonly FriendGraphBackend backend;
        /// <summary>
        /// Null until SignInWith connects the second member; Until checks for null before servicing
        /// it.
        /// </summary>
        private LoadBalancingClient other;
        /// <summary>
        /// Handed to Member along with the other client; OtherGot searches it from the end for a
        /// message code.
        /// </summary>
        private readonly List<EventData> otherGot = new List<EventData>();

        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets a fresh backend.
        /// </summary>
        public HostControlTests() : this(new FriendGraphBackend())
        {
        }

        /// <summary>
        /// Private so the one backend instance can go both to the base class and to the field.
        /// </summary>
        private HostControlTests(FriendGraphBackend backend) : base(backend)
        {
            this.backend = backend;
        }

        /// <summary>
        /// The scene is disposed first and the backend after it.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            backend.Dispose();
        }

        /// <summary>Signs in through the login screen, with another member (a Photon client) in the room, and opens the tablet.</summary>
        private void SignInWith(string user, string room, string password, string otherId, string otherName)
        {
            Assert.True(SignIn(user, room, password));
            other = Member(otherId, otherGot, room, otherName);
            // Waits until the local data manager lists the other member as online, so the host
            // panel and the co-host messages have a member to act on.
            Until(() => VRMeetingDataManager.instance.UsersData.GetOnlineUser(otherId) != null);
            Do("click VRSystem/CameraRig/RightController/AppMenuButton");
        }

        private void Until(Func<bool> condition)
        {
            // Gives each wait at most 10 seconds; if the condition never holds, the assertion
            // fails with "timed out".
            Assert.True(Player.RunUntil(() =>
            {
                // Servicing the other client on every tick lets it send its raised events and
                // receive the room's messages while the local player runs.
                other?.Service();
                return condition();
            }, 10f), "timed out");
        }

        private object[] OtherGot(Code code)
        {
            // Returns the payload of the most recent event with that code as an object array. It
            // returns null when no such event has arrived, which is what the waits poll for.
            return (object[])otherGot.LastOrDefault(e => e.Code == (byte)code)?.CustomData;
        }

        private static BtnState State(string button)
        {
            // Reads the state of a tablet button under the menu's Buttons path, for example
            // "LaserPen" or "HostControl".
            return Find<ContentButtonController>(Tablet + "/Buttons/" + button).BtnState;
        }

        private static string Locks(string userId)
        {
            // Asks the backend for the lock record of one user, as the JSON response string, so
            // tests can look for flags such as "isLockLaser":true.
            return Post("hostcontrol/individual", "{\"token\":\"spc-lobby\",\"slaveUserIds\":[\"" + userId + "\"]}");
        }

        /// <summary>
        /// Alice, the host, locks Bob's laser from the panel. Bob's client must get a refresh
        /// request, the backend must store the lock, and the panel row must read "Bob: LockLaser".
        /// Alice's own LaserPen stays usable.
        /// </summary>
        [Fact]
        public void HostLocksAMemberFromTheTabletsHostControlPanel()
        {
            SignInWith("alice", "1001", "1234", "acc-bob", "Bob");
            Do("click " + Tablet + "/Buttons/HostControl/Button");
            Until(() => Player.FindPath(Panel + "/Users/acc-bob") != null);

            Do("click " + Panel + "/Users/acc-bob/LockLaser");
            // Waits for the refresh broadcast to reach Bob before querying the backend, so the
            // lock has been posted by then.
            Until(() => OtherGot(Code.AskToRefreshHostControlData) != null);
            Assert.Contains("\"isLockLaser\":true", Locks("acc-bob"));
            Until(() => Text(Panel + "/Users/acc-bob") == "Bob: LockLaser");
            // The lock targets Bob only, so the host's own laser button stays Normal.
            Assert.Equal(BtnState.Normal, State("LaserPen"));

            EventBus.TriggerEvent(new HostControlUiTriggerAssignCoHostSingleUserEvent("acc-bob"));
            Until(() => OtherGot(Code.AssignCoHost) != null);
            // The co-host message carries the user id followed by the room's host code.
            Assert.Equal(new object[] { "acc-bob", "h1001" }, OtherGot(Code.AssignCoHost));
        }

        /// <summary>
        /// The LockRoom button toggles the whole room's lock. Its label flips between "Lock all"
        /// and "Unlock all", and the host's own Emoji button is unaffected.
        /// </summary>
        [Fact]
        public void HostLocksAndUnlocksTheWholeRoomButNotThemself()
        {
            SignInWith("alice", "1001", "1234", "acc-bob", "Bob");
            Do("click " + Tablet + "/Buttons/HostControl/Button");
            Until(() => Text(Panel + "/LockRoom/Label") == "Lock all");

            Do("click " + Panel + "/LockRoom");
            Until(() => Text(Panel + "/LockRoom/Label") == "Unlock all");
            Assert.Contains("\"isLockEmoji\":true", Post("hostcontrol/status", "{\"token\":\"spc-lobby\"}"));
            // There is no separate wait here; this relies on the other client having been serviced
            // while the label wait ran.
            Assert.NotNull(OtherGot(Code.AskToRefreshHostControlData));
            Assert.Equal(BtnState.Normal, State("Emoji"));

            Do("click " + Panel + "/LockRoom");
            Until(() => Text(Panel + "/LockRoom/Label") == "Lock all");
            // An empty JSON object from the status endpoint means no room-wide lock is left.
            Assert.Equal("{}", Post("hostcontrol/status", "{\"token\":\"spc-lobby\"}"));
        }

        /// <summary>
        /// Bob's side of the locks. A room-wide share lock is set on the backend before he signs
        /// in, and a laser lock set on the backend shows on his tablet only after a refresh message
        /// arrives.
        /// </summary>
        [Fact]
        public void MemberSeesTheHostsLocksOnItsTablet()
        {
            // Setting the status with the room's host code "h1001" echoes back the stored data.
            Assert.Equal("{\"isLockShare\":true}", Post("hostcontrol/status/set", "{\"token\":\"spc-lobby\",\"hostCode\":\"h1001\",\"data\":\"{\\\"isLockShare\\\":true}\"}"));
            // Recording starts before sign-in, so share status replies raised during sign-in are
            // also caught.
            List<HostControlUpdateUiShareStatusEvent> shareStatus = Record<HostControlUpdateUiShareStatusEvent>();
            SignInWith("bob", "1001", "1234", "acc-alice", "Alice");
            // Requests the share status again on every tick until the latest reply reports the
            // lock, covering replies that came before the status was loaded.
            Until(() => { EventBus.TriggerEvent(new HostControlUiRequestShareStatusEvent()); return shareStatus.Last().isBeLockedShare; });

            string lockLaser = "{\"token\":\"spc-lobby\",\"slaveUserIds\":[\"acc-bob\"],\"isLock\":true,\"hostCode\":\"";
            // A wrong host code is rejected with ERROR_HOST_CODE_INVALID, and the lock is not set.
            Assert.Equal("ERROR_HOST_CODE_INVALID", Post("hostcontrol/individual/isLockLaser", lockLaser + "1234\"}"));
            Post("hostcontrol/individual/isLockLaser", lockLaser + "h1001\"}");
            // The other client sends the refresh message a host's panel would send, which makes
            // Bob's tablet reload its locks.
            other.OpRaiseEvent((byte)Code.AskToRefreshHostControlData, null, new RaiseEventOptions(), SendOptions.SendReliable);
            Until(() => State("LaserPen") == BtnState.Disabled);

            // The only "true" in lockLaser is the isLock value, so Replace turns the request into
            // an unlock.
            Post("hostcontrol/individual/isLockLaser", lockLaser.Replace("true", "false") + "h1001\"}");
            other.OpRaiseEvent((byte)Code.AskToRefreshHostControlData, null, new RaiseEventOptions(), SendOptions.SendReliable);
            Until(() => State("LaserPen") == BtnState.Normal);
        }

        /// <summary>
        /// Bob becomes host by entering the valid host code, loses host control on UnAssignCoHost
        /// and gets it back on AssignCoHost. Moving through a portal to another room clears his
        /// host flag.
        /// </summary>
        [Fact]
        public void HostCodeOrCoHostMessageMakesAMemberHost()
        {
            SignInWith("bob", "1001", "1234", "acc-alice", "Alice");
            Assert.Equal(BtnState.Disabled, State("HostControl"));
            List<NORVATECHostControlCheckHostCodeResultEvent> checks = Record<NORVATECHostControlCheckHostCodeResultEvent>();

            EventBus.TriggerEvent(new NORVATECHostControlCheckHostCodeEvent("hq-host"));
            Until(() => checks.Count == 1);
            // "hq-host" is the host code of room 2002 (see the building owner test), so it fails
            // for room 1001.
            Assert.False(checks[0].isValid);
            Assert.Equal(BtnState.Disabled, State("HostControl"));
            EventBus.TriggerEvent(new NORVATECHostControlCheckHostCodeEvent("h1001"));
            Until(() => checks.Count == 2);
            Assert.True(checks[1].isValid);
            Assert.Equal(BtnState.Normal, State("HostControl"));

            // The unassign message carries only the user id.
            other.OpRaiseEvent((byte)Code.UnAssignCoHost, new object[] { "acc-bob" }, new RaiseEventOptions(), SendOptions.SendReliable);
            Until(() => State("HostControl") == BtnState.Disabled);
            other.OpRaiseEvent((byte)Code.AssignCoHost, new object[] { "acc-bob", "h1001" }, new RaiseEventOptions(), SendOptions.SendReliable);
            Until(() => State("HostControl") == BtnState.Normal);
            // The host code from the co-host message becomes the room's authentication code.
            Assert.Equal("h1001", VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode);

            List<TalratixHostControlResponseHostListEvent> hostLists = Record<TalratixHostControlResponseHostListEvent>();
            EventBus.TriggerEvent(new AltatroUseSuperAppPortalTransitToOtherRoomEvent(new AltatroSuperAppPortalModel { RoomId = "2002", RoomToken = "bld-hq", sceneKey = "SampleCustomScene" }, null));
            // Waits for the new room's host list before checking that the host flag has been
            // cleared.
            Until(() => hostLists.Count > 0);
            Assert.False(VRMeetingDataManager.instance.UsersData.Me.IsHost);
        }

        /// <summary>
        /// Alice signs in to room 2002. She is assigned host once, gets the room's host code and is
        /// the only entry in the host table. A started session adds Bob as host and invites two
        /// users, and ending all sessions empties both tables.
        /// </summary>
        [Fact]
        public void BuildingOwnerBecomesHostAndDynamicSessionsChangeTheHosts()
        {
            List<TalratixHostControlResponseHostListEvent> hostLists = Record<TalratixHostControlResponseHostListEvent>();
            List<HostControlBeAssignedAsHostEvent> assigned = Record<HostControlBeAssignedAsHostEvent>();
            Assert.True(SignIn("alice", "2002", "abcd"));
            Until(() => hostLists.Count > 0);
            Assert.Single(assigned);
            Assert.Equal("hq-host", VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode);
            Assert.Equal(new[] { "acc-alice" }, hostLists.Last().talratixHostTable.Keys);
            Assert.False(VRMeetingDataManager.instance.UsersData.Me.IsGuest);

            EventBus.TriggerEvent(new TalratixHostControlSessionStartEvent(246810, "acc-bob", "Bob", "host1"));
            // Waits until one host list both contains Bob and has the session's two invitees.
            Until(() => hostLists.Last().talratixHostTable.ContainsKey("acc-bob") && hostLists.Last().inviteUserList.Count == 2);
            Assert.Equal(new[] { "Alice", "Carol" }, hostLists.Last().inviteUserList.Select(u => u.name));

            EventBus.TriggerEvent(new TalratixHostControlAllSessionEndEvent());
            // The assertions follow with no wait, so they rely on the host list response being
            // raised while this request is handled.
            EventBus.TriggerEvent(new TalratixHostControlRequestHostListEvent());
            Assert.Empty(hostLists.Last().talratixHostTable);
            Assert.Empty(hostLists.Last().inviteUserList);
        }

        /// <summary>
        /// Alice signs in to room 6006 as a guest. Her sharing is locked, the guest flag is set on
        /// her Photon player, she does not get the room's host code, and the backend stores a share
        /// lock for her.
        /// </summary>
        [Fact]
        public void UserFromOutsideTheBuildingEntersTheSpaceAsAGuestWithoutSharing()
        {
            List<HostControlBeRequestedToLockShareEvent> shareLocks = Record<HostControlBeRequestedToLockShareEvent>();
            Assert.True(SignIn("alice", "6006", "lab"));
            Until(() => shareLocks.Count == 1);
            Assert.True(shareLocks[0].isLock);
            Assert.True(VRMeetingDataManager.instance.UsersData.Me.IsGuest);
            Assert.Equal(true, PhotonNetwork.LocalPlayer.CustomProperties["isGuest"]);
            // Waits for the guest setup's log line before checking the stored code and the
            // backend's lock record.
            Until(() => Logged("SetGuestEnterSpace complete"));
            Assert.NotEqual("lab-host", VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode);
            Assert.Contains("\"isLockShare\":true", Post("hostcontrol/individual", "{\"token\":\"spc-lab\",\"slaveUserIds\":[\"acc-alice\"]}"));
        }

        /// <summary>The transcription state as CaptionManager keeps it, and its update event.</summary>
        private static void Transcribe(CaptionManager captions, bool isMeeting, string userId, string userName)
        {
            // Writes the three non-public fields that CaptionManager reads its transcription state
            // from. The update event is raised only after all three are set, so listeners see a
            // consistent state.
            foreach ((string field, object value) in new (string, object)[] { ("isMeeting", isMeeting), ("startMeetingUserId", userId), ("startMeetingUserName", userName) })
            {
                typeof(CaptionManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(captions, value);
            }
            EventBus.TriggerEvent(new CaptionMeetingStateUpdateEvent());
        }

        /// <summary>
        /// Carol sees who started transcription and that it stopped. The toast closes within 3.5
        /// seconds, and her own start and stop from the launcher toggle the mark on the control
        /// bar.
        /// </summary>
        [Fact]
        public void TranscriptionNoticeTellsWhoStartedItAndTheHostThatItStopped()
        {
            Assert.True(SignIn("carol", "6006", "lab"));
            // Clears the private isNonVRMode flag on the VRSystem instance before any notice is
            // raised.
            typeof(VRSystem).GetField("isNonVRMode", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(VRSystem.instance, false);
            // Uses the running CaptionManager if there is one, otherwise adds one on a new
            // GameObject.
            CaptionManager captions = CaptionManager.instance ?? new GameObject("CaptionManager").AddComponent<CaptionManager>();
            List<CreateOmniCommonNotificationEvent> notices = Record<CreateOmniCommonNotificationEvent>();

            Transcribe(captions, true, "acc-bob", "Bob");
            Assert.Equal("Bob started transcribing this meeting.", notices.Last().message);
            Assert.Equal(notices.Last().message, Text("AssetsManagers/OmniCommonNotification(Clone)/Message"));
            Assert.True(IsActive("TranscribeToast(Clone)"));
            Transcribe(captions, false, "", "");
            // The stop notice uses the Email icon and fixed text instead of a name.
            Assert.Equal((OmniCommonNotificationView.NotificationIcon.Email, "Transcription stopped."), (notices.Last().icon, notices.Last().message));
            Assert.Equal("Transcription stopped.", Text("TranscribeToast(Clone)/Message"));
            // After 3.5 seconds of play the toast must have been destroyed.
            Player.Run(3.5f);
            Assert.Null(Player.FindPath("TranscribeToast(Clone)"));

            // the user's own transcription from the launcher (its control is not in the repo), marked on the control bar
            Assert.True(Player.RunUntil(() => Logs.Contains("CaptionManager, JoinRoom"), 10f));
            // Clears the host flag before the launcher's start button is used.
            VRMeetingDataManager.instance.UsersData.Me.IsHost = false;
            Do("click Canvas/Launcher/ViewerControlBar", "click Canvas/Launcher/StartTranscription");
            Assert.True(Player.RunUntil(() => captions.IsMeeting(), 5f));
            Assert.Equal("You started transcribing this meeting.", notices.Last().message);
            Assert.True(IsActive(TranscribeMark));
            Do("click Canvas/Launcher/StopTranscription");
            Assert.True(Player.RunUntil(() => !captions.IsMeeting(), 5f));
            Assert.False(IsActive(TranscribeMark));
            // Three notices in all: Bob started, transcription stopped, and you started. Stopping
            // her own transcription adds none.
            Assert.Equal(3, notices.Count);
        }

        /// <summary>
        /// Each debug GUI click is followed by Player.Step, so the panel opens or closes before it
        /// is checked.
        /// </summary>
        [Fact]
        public void DebugGuiOpensAndClosesTheHostsPanels()
        {
            Assert.True(SignIn("alice", "1001", "1234"));
            Assert.NotNull(Object.FindObjectOfType<ResourceCapacityDevice>());
            List<RolesAndPermissionPanelOpenedEvent> opened = Record<RolesAndPermissionPanelOpenedEvent>();
            List<RolesAndPermissionPanelClosedEvent> closed = Record<RolesAndPermissionPanelClosedEvent>();
            Do("click HostControlDevice/GUI/SpaceManagement");
            Player.Step();

            Do("click HostControlDevice/GUI/Roles&PermissionPanel");
            Player.Step();
            // The opened event must carry the same controller instance as the panel found in the
            // scene, and it must be raised once.
            Assert.Same(Find<VRMeeting.HostControl.UI.RolesAndPermissionsPanelController>(Panel), Assert.Single(opened).panelController);
            Do("click HostControlDevice/GUI/Roles&PermissionPanel");
            Player.Step();
            Assert.Single(closed);
            Assert.Null(Player.FindPath(Panel));

            Do("click HostControlDevice/GUI/AssembleGroupPanel");
            Player.Step();
            Assert.True(IsActive("AssembleGroupPanel(Clone)"));
            Do("click AssembleGroupPanel(Clone)/Close");
            Player.Step();
            Assert.Null(Player.FindPath("AssembleGroupPanel(Clone)"));

            Do("click HostControlDevice/GUI/Checked dont-show-again RemoveAllUsers");
            Player.Step();
            // The checked option is stored for HostRemoveAllUsersDialog, and the GUI then offers
            // the matching Uncheck entry.
            Assert.True(VRMeetingDialogManager.instance.GetDontShowAgain("HostRemoveAllUsersDialog", out string option));
            Assert.NotNull(Player.FindPath("HostControlDevice/GUI/Uncheck dont-show-again RemoveAllUsers"));
        }
    }
}
