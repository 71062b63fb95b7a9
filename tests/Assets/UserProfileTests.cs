/*
 * Drives the profile panel, the status drop-down, the building-switch panel and the building door
 * through clicks, bus events and direct handler calls after signing in. Results are checked on
 * objects found by hierarchy path, on events collected with Record, and on the shared user data in
 * VRMeetingDataManager. Paths are built from the Tablet, Profile and Switch constants, so renaming
 * a prefab or child breaks many assertions at once. Most tests start with OpenProfile. Two confirm
 * what reached the other side, one through the OMC manager's user lookup and one through a second
 * Photon client joined to the same room.
 */
using System.Collections.Generic;
using System.Linq;
using CommonComponent;
using ExitGames.Client.Photon;
using Photon.Pun;
using Tests.FriendGraph;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using VRMeeting;
using VRMeeting.Altatro.Events;
using VRMeeting.Altatro.TALRATIX.OMC;
using VRMeeting.Data;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.UserName;
using VRMeeting.Events.UsersProfile;
using VRMeeting.Multiplayer;
using VRMeeting.SessionState;
using VRMeeting.Users;
using VRMeeting.UsersProfile;
using Xunit;

namespace Tests.Assets
{
    /// <summary>MS1-MS6: the user profile, its status drop-down, the switch-building panel and the building door, after sign-in.</summary>
    public class UserProfileTests : AssetsScene, IClassFixture<FriendGraphBackend>
    {
        private const string Tablet = "MainMenuDevice/MainMenu(Clone)";
        private const string Profile = "UserProfilePanel(Clone)";
        /// <summary>
        /// The panel opened from the profile spawns under its SwitchBuildingSpawn child. When MS1
        /// opens it from the bus, it sits at the root instead, which is why MS1 uses a bare path.
        /// </summary>
        private const string Switch = Profile + "/SwitchBuildingSpawn/SwitchBuildingPanel(Clone)";

        /// <summary>
        /// Nothing else happens here, because each test signs in on its own with its own user and
        /// room.
        /// </summary>
        public UserProfileTests(FriendGraphBackend backend) : base(backend)
        {
        }

        /// <summary>Signs in and opens the profile with the tablet's profile button; the panel has its org data.</summary>
        private void OpenProfile(string user, string room, string password)
        {
            Assert.True(SignIn(user, room, password));
            Do("click VRSystem/CameraRig/RightController/AppMenuButton", "click " + Tablet + "/Buttons/UserProfile/Button");
            // Reading text right after the click could catch the panel before it fills. This waits
            // for the Loading child to go inactive, and fails the test if that takes more than
            // five seconds.
            Assert.True(Player.RunUntil(() => !IsActive(Profile + "/Loading"), 5f));
        }

        private static string[] Names(string list)
        {
            // Enumerating a Transform yields its direct children in sibling order, and each is
            // expected to have a Name child with a TMP_Text. A row without one throws, so the list
            // must hold only item rows.
            return Player.FindPath(list).Cast<Transform>().Select(item => item.Find("Name").GetComponent<TMP_Text>().text).ToArray();
        }

        [Fact]
        public void MS1_ProfileSwitchBuildingAndAvatarWebPanelsOpenAndClose()
        {
            OpenProfile("alice", "1001", "1234");
            // Recording starts after the panel has opened, so only the close caused by the second
            // button press is counted.
            List<UserProfilePanelCloseEvent> closed = Record<UserProfilePanelCloseEvent>();
            // The panel must spawn one metre from the head, compared to three decimal places.
            Assert.Equal(1f, Vector3.Distance(Head.position, Player.FindPath(Profile).position), 3);
            Do("click " + Tablet + "/Buttons/UserProfile/Button");
            // Unity destroys objects at the end of the frame, so one Step is needed before the
            // panel's path stops resolving.
            Player.Step();
            Assert.Null(Player.FindPath(Profile));
            Assert.Single(closed);

            EventBus.TriggerEvent(new OpenOrCloseSwitchBuildingPanelEvent());
            Assert.True(Player.RunUntil(() => IsActive("SwitchBuildingPanel(Clone)/Buildings/Viewport/Content/Item 1"), 5f));
            // When the panel is opened from the bus rather than from the profile, its Back button
            // stays hidden.
            Assert.False(IsActive("SwitchBuildingPanel(Clone)/Back"));
            // Raising the same event a second time closes the switch panel. The avatar web panel
            // opens in the same frame, and one Step settles both changes.
            EventBus.TriggerEvent(new OpenOrCloseSwitchBuildingPanelEvent());
            EventBus.TriggerEvent(new OpenOrCloseAvatarWebPanelEvent());
            Player.Step();
            Assert.Null(Player.FindPath("SwitchBuildingPanel(Clone)"));
            Assert.True(IsActive("AvatarWebPanel(Clone)/Close"));
            EventBus.TriggerEvent(new OpenOrCloseAvatarWebPanelEvent());
            Player.Step();
            Assert.Null(Player.FindPath("AvatarWebPanel(Clone)"));
        }

        [Fact]
        public void MS2_OrgInfoIsTheUsersMemberBuildingsAndTheBuildingTheyAreIn()
        {
            Assert.True(SignIn("alice", "1001", "1234"));
            // Recording must start before the request is raised, or the answer could arrive
            // unseen.
            List<ResponseUserOrgInfoDataEvent> answers = Record<ResponseUserOrgInfoDataEvent>();
            EventBus.TriggerEvent(new RequestUserOrgInfoDataEvent());
            Assert.True(Player.RunUntil(() => answers.Count == 1, 5f));
            Assert.Equal(new[] { "bld-hq" }, answers[0].orgBuildings.meetings.Select(m => m.roomToken));
            // The located building comes from the org data. Its space_id is 2002, not the
            // signed-in room 1001.
            Assert.Equal(("Northwind HQ", "2002"), (answers[0].locatedBuilding.name, answers[0].locatedBuilding.space_id));

            // Clearing the cached user info forces the refresh request to fetch it again. The last
            // assertion shows that the refetch stored both orgs, in order.
            VRMeetingDataManager.instance.UsersData.Me.MyTalratixUserInfo = null;
            EventBus.TriggerEvent(new RequestRefreshUserOrgInfoDataEvent());
            Assert.True(Player.RunUntil(() => answers.Count == 2, 5f));
            Assert.Equal(new[] { "bld-hq" }, answers[1].orgBuildings.meetings.Select(m => m.roomToken));
            Assert.Equal(new[] { "Northwind", "Contoso" }, VRMeetingDataManager.instance.UsersData.Me.MyTalratixUserInfo.org.Select(o => o.name));
        }

        [Fact]
        public void MS3_TheContainerDoorStandsTwoMetresInFrontAndLeadsIntoTheBuilding()
        {
            Assert.True(SignIn("alice", "1001", "1234"));
            List<AltatroUseSuperAppPortalTransitToOtherRoomEvent> portals = Record<AltatroUseSuperAppPortalTransitToOtherRoomEvent>();
            // Head at (1, 1.6, 0), looking forward and 45 degrees down. The door is expected at
            // (1, 1.6, 2): two metres along the horizontal forward and at head height, so the
            // downward pitch does not lower it.
            Head.position = new Vector3(1f, 1.6f, 0f);
            Head.rotation = Quaternion.LookRotation(new Vector3(0f, -1f, 1f));
            OrgMeetingAndTypeModel hq = ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.GetOrgMeetingData("bld-hq");

            EventBus.TriggerEvent(new OpenContainerDoorEntryEvent(hq));
            Player.Step();
            Transform door = Player.FindPath("TalratixContainerEntryBtnDoor(Clone)");
            Assert.Equal(new Vector3(1f, 1.6f, 2f), door.position);
            Assert.Equal("Northwind HQ", door.Find("Name").GetComponent<TMP_Text>().text);
            // No portal event fires when the door appears. It fires only after about a second,
            // which the 1.1 second run below covers.
            Assert.Empty(portals);
            Player.Run(1.1f);
            // The portal carries the building's room id and token, and opens where the door stood.
            Assert.Equal(("2002", "bld-hq", new Vector3(1f, 1.6f, 2f)), (portals.Single().portalModel.RoomId, portals[0].portalModel.RoomToken, portals[0].portalModel.OpenOnPosition));
            // the Lobby is left through the door (the telemetry's leave event) for the building's room and scene
            Assert.True(Player.RunUntil(() => PhotonNetwork.CurrentRoom?.Name == "2002" && IsActive("SampleCustomScene"), 10f));
            Assert.Null(Player.FindPath("TalratixContainerEntryBtnDoor(Clone)"));
            // The leave record is posted asynchronously, so the telemetry route is polled until
            // its cause reads portal.
            Assert.True(Player.RunUntil(() => Post("telemetry/events", "{\"name\":\"leave_room\"}").Contains("\"leaveCause\":\"portal\""), 5f));
        }

        [Fact]
        public void MS4_TheProfileShowsTheUserAndSavesTheNameTheyType()
        {
            OpenProfile("carol", "1001", "1234");
            // Recording starts before the rename, so exactly one rename event is expected.
            List<UpdateUserNameEvent> renamed = Record<UpdateUserNameEvent>();
            Assert.Equal(("Carol", "carol@example.com", "Northwind", "Northwind HQ"),
                (Text(Profile + "/Profile/TalratixContent/Name"), Text(Profile + "/Profile/TalratixContent/Email"), Text(Profile + "/Profile/TalratixContent/Org"), Text(Profile + "/Profile/TalratixContent/Building")));
            Assert.True(IsActive(Profile + "/Profile/Avatar/AvatarRoot/DefaultAvatar"));

            Do("click " + Profile + "/Profile/TalratixContent/EditName", "type " + Profile + "/EditNameDialog/Dialog/NameInput Carol Chen", "click " + Profile + "/EditNameDialog/Dialog/Save");
            Assert.True(Player.RunUntil(() => renamed.Count == 1, 5f));
            // The event and the profile's Name field must both carry the saved name.
            Assert.Equal(("Carol Chen", "Carol Chen"), (renamed[0].userName, Text(Profile + "/Profile/TalratixContent/Name")));
            TalratixUserInfos stored = null;
            // Looking the account up on the backend shows that the name was stored server-side,
            // not only shown in the UI. The error callback does nothing, so a failed lookup
            // surfaces as the five-second wait timing out.
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetUserInfoByAccountId(new[] { "acc-carol" }, infos => stored = infos, error => { });
            Assert.True(Player.RunUntil(() => stored != null, 5f));
            Assert.Equal("Carol Chen", stored.members.Single().name);

            Do("click " + Profile + "/Profile/Avatar/ZoomIn");
            // ZoomIn sets the avatar root's scale to 2 on every axis, and the following ZoomOut
            // brings it back to 1.
            Assert.Equal(Vector3.one * 2f, Player.FindPath(Profile + "/Profile/Avatar/AvatarRoot").localScale);
            Do("click " + Profile + "/Profile/Avatar/ZoomOut");
            Assert.Equal(Vector3.one, Player.FindPath(Profile + "/Profile/Avatar/AvatarRoot").localScale);
            // Sign-out and close are clicked together, and only the close is asserted afterwards.
            Do("click " + Profile + "/Profile/SignOut", "click " + Profile + "/Profile/Close");
            Player.Step();
            Assert.Null(Player.FindPath(Profile));
        }

        [Fact]
        public void MS4_CalibrationKeepsTheStandingHeightRemakesTheAvatarAndTellsTheRoom()
        {
            OpenProfile("alice", "1001", "1234");
            // A separate Photon client for acc-bob joins room 1001, so it receives what alice's
            // app broadcasts to the room.
            Photon.Realtime.LoadBalancingClient bob = new Photon.Realtime.LoadBalancingClient { UserId = "acc-bob" };
            List<EventData> bobGot = new List<EventData>();
            bob.EventReceived += bobGot.Add;
            bob.OpJoinOrCreateRoom(new Photon.Realtime.EnterRoomParams { RoomName = "1001" });
            // The self avatar is created at (2, 0, 1), so the test can check that the rebuilt
            // avatar keeps that position.
            VRMeetingAvatarManager.instance.CreateSelfAvatar(0, new Vector3(2f, 0f, 1f), Quaternion.identity, false, false, false);
            VRMeetingAvatar before = VRMeetingAvatarManager.instance.SelfAvatar;
            // 1.72 is the head height that calibration is expected to record as the standing
            // height.
            Head.position = new Vector3(0f, 1.72f, 0f);

            // The calibrate button shows with a headset only (the start's rig is non-VR): its handler is pressed directly.
            Find<UserProfilePanelController>(Profile).OnCalibrationBtnClick();
            Do("click " + Profile + "/CalibrationSpawn/CalibrationMenu(Clone)/Save");
            Assert.True(Player.RunUntil(() =>
            {
                // The extra client only receives events when Service is pumped. Without this call
                // bobGot would stay empty and the wait would time out.
                bob.Service();
                return bobGot.Any(e => e.Code == (byte)VRMeetingMultiplayerManager.MessageCode.StandingHeightUpdate);
            }, 5f));
            // The broadcast payload is an object array of the height, 1.72, followed by 0.
            Assert.Equal(new object[] { 1.72f, 0f }, (object[])bobGot.Last().CustomData);
            Assert.Equal(1.72f, VRMeetingDataManager.instance.UsersData.Me.StandPoseHmdHeight, 3);
            // Calibration replaces the avatar instance rather than adjusting it, and the new one
            // stands at the old position.
            Assert.NotSame(before, VRMeetingAvatarManager.instance.SelfAvatar);
            Assert.Equal(new Vector3(2f, 0f, 1f), VRMeetingAvatarManager.instance.SelfAvatar.root.transform.position);
            Assert.False(IsActive(Profile + "/Loading"));
            Assert.Null(Player.FindPath(Profile + "/CalibrationSpawn/CalibrationMenu(Clone)"));
        }

        [Fact]
        public void MS5_StatusDropDownSetsTheStatusAndBeRightBackOpensTheBrbMenu()
        {
            OpenProfile("alice", "1001", "1234");
            const string Status = Profile + "/Profile/Status";
            // Choosing Busy updates the stored status, the selected label and the icon, and closes
            // the list.
            Do("click " + Status + "/Input", "click " + Status + "/List/Busy");
            Assert.Equal((UserStatus.Busy, "Busy"), (VRMeetingDataManager.instance.UsersData.Me.Status, Text(Status + "/Input/Selected")));
            Assert.Equal((true, false, false), (IsActive(Status + "/Input/BusyIcon"), IsActive(Status + "/Input/OnlineIcon"), IsActive(Status + "/List")));

            // BeRightBack goes further than a status change: it destroys the profile, hides the
            // tablet and spawns the BRB menu. Its Back button restores Online and the tablet.
            Do("click " + Status + "/Input", "click " + Status + "/List/BeRightBack");
            Player.Step();
            Assert.Equal(UserStatus.BeRightBack, VRMeetingDataManager.instance.UsersData.Me.Status);
            Assert.Null(Player.FindPath(Profile));
            Assert.True(IsActive("BRBMenu(Clone)"));
            Assert.False(IsActive(Tablet));
            Do("click BRBMenu(Clone)/Back");
            Player.Step();
            Assert.Equal(UserStatus.Online, VRMeetingDataManager.instance.UsersData.Me.Status);
            Assert.True(IsActive(Tablet));
        }

        [Fact]
        public void MS6_AnotherOrgListsOnlyItsMemberBuildingsAndTheChosenOnesDoorOpens()
        {
            OpenProfile("alice", "1001", "1234");
            List<OpenContainerDoorEntryEvent> doors = Record<OpenContainerDoorEntryEvent>();
            Do("click " + Profile + "/Profile/SwitchBuilding");
            Assert.True(Player.RunUntil(() => IsActive(Switch + "/Buildings/Viewport/Content/Item 1"), 5f));
            Assert.Equal(new[] { "Northwind HQ" }, Names(Switch + "/Buildings/Viewport/Content"));
            // The building thumbnail must have loaded a texture by the time the list is shown.
            Assert.NotNull(Find<UnityEngine.UI.RawImage>(Switch + "/Buildings/Viewport/Content/Item 1/Img").texture);
            Do("click " + Switch + "/Buildings/Viewport/Content/Item 1");
            // Clicking the only building of the current org opens no enter dialog.
            Assert.False(IsActive(Switch + "/EnterBuildingDialog"));

            Do("click " + Switch + "/SelectOrg", "click " + Switch + "/SelectOrgDialog/Items/Item 2");
            Assert.Equal("Contoso", Text(Switch + "/SwitchOrgDialog/Name"));
            Do("click " + Switch + "/SwitchOrgDialog/Confirm");
            // Confirming the org switch refetches the building list, so the names are polled until
            // only the other org's building remains.
            Assert.True(Player.RunUntil(() => Names(Switch + "/Buildings/Viewport/Content").SequenceEqual(new[] { "Contoso Annex" }), 5f));
            Assert.Equal("org-1", VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId);
            Do("click " + Switch + "/Buildings/Viewport/Content/Item 1");
            Assert.Equal("Contoso Annex", Text(Switch + "/EnterBuildingDialog/Name"));
            // Ticking DontShowAgain before Confirm makes the dialog manager store the option under
            // CheckEnterBuildingDialog, which the last assertion reads.
            Do("click " + Switch + "/EnterBuildingDialog/DontShowAgain", "click " + Switch + "/EnterBuildingDialog/Confirm");
            // Confirm raises a single door event for the chosen building's token, and the profile
            // closes on the next frame.
            Assert.Equal("bld-annex", doors.Single().orgBuilding.roomToken);
            Player.Step();
            Assert.Null(Player.FindPath(Profile));
            Assert.True(VRMeetingDialogManager.instance.GetDontShowAgain("CheckEnterBuildingDialog", out string option));
        }

        [Fact]
        public void MS6_WithoutOrgDataTheSwitchPanelLeavesTheRoomToChooseASpace()
        {
            Assert.True(SignIn("bob", "3003", "1234"));
            // The flag is set to false first, so the final check shows that the flow itself set it
            // back to true.
            VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = false;
            List<LeaveRoomCauseEvent> leaving = Record<LeaveRoomCauseEvent>();
            List<StateToChangeEvent> states = Record<StateToChangeEvent>();
            EventBus.TriggerEvent(new OpenOrCloseSwitchBuildingPanelEvent());
            // Two state changes are expected in order: first to the lobby, then to space choosing.
            Assert.True(Player.RunUntil(() => states.Count == 2, 5f));
            Assert.Equal(LeaveRoomCauseEvent.LeaveRoomCause.LeaveButton, leaving.Single().cause);
            Assert.Equal(new[] { (int)States.SceneLobby, (int)States.SPACE_CHOOSING }, states.Select(e => e.stateToTransit));
            // Leaving for space choosing also drops the Photon room and brings back the login
            // menu.
            Assert.False(PhotonNetwork.InRoom);
            Assert.True(IsActive("LoginMenu"));
            Assert.True(VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice);
        }
    }
}
