/*
 * Drives the business minimap in a building room. Signing in to room 2002 loads its scene; the
 * tests wait until every deeplink poster has room data, then open the minimap from the tablet.
 * They check the map view, the grid view and the room information panel. Grid rooms are found by
 * name and optional version text, and their state is read from which of four icon objects is
 * active. Entering goes through a decision dialog whose Enter button raises a portal transit event
 * the tests record, or moves the client to another room.
 */
using System.Collections.Generic;
using System.Linq;
using CommonComponent;
using Photon.Pun;
using TMPro;
using Tests.FriendGraph;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.Altatro.Events;
using VRMeeting.Altatro.Portal;
using VRMeeting.Events.Minimap;
using VRMeeting.Minimap;
using Xunit;

namespace Tests.Assets
{
    /// <summary>
    /// The business minimap (MN17), its grid view (MS18) and room information panel (MS19), opened by the tablet's
    /// Minimap button in the seeded building (the sample custom scene's portals, the backend's organisation rooms).
    /// </summary>
    public class MinimapTests : AssetsScene, IClassFixture<FriendGraphBackend>
    {
        /// <summary>
        /// Path prefix of the minimap menu; the trailing slash lets child names be appended and is
        /// trimmed to find the menu itself.
        /// </summary>
        private const string Menu = "MinimapDevice/BusinessMinimapMenu(Clone)/";

        public MinimapTests(FriendGraphBackend backend) : base(backend)
        {
        }

        /// <summary>Signs in to the building's room (its scene loads) and opens the minimap from the tablet.</summary>
        private void OpenMinimap(string user)
        {
            Assert.True(SignIn(user, "2002", "abcd"));
            OpenMinimapInRoom();
        }

        /// <summary>Opens the minimap from the tablet of the room the user is in, once the scene's portals know their rooms.</summary>
        private void OpenMinimapInRoom()
        {
            // Waits until every poster's button has room data before the minimap is opened.
            Assert.True(Player.RunUntil(() => Object.FindObjectsOfType<AltatroDeeplinkPosterUiHelper>().All(p => p.NormalBtn.Data.Count > 0)));
            // Places the head at (1, 1.6, 0), the position the Self marker is checked against.
            Head.position = new Vector3(1f, 1.6f, 0f);
            // Counts earlier current-room checks so the wait below needs a new one, not one logged
            // before opening.
            int checks = Logs.Count(line => line.Contains("[BusinessMinimapMenuController::CheckMeCurrentContainerSpaceMember] Current room"));
            Do("click VRSystem/CameraRig/RightController/AppMenuButton", "click MainMenuDevice/MainMenu(Clone)/Buttons/Minimap/Button");
            Assert.True(Player.RunUntil(() => Logs.Count(line => line.Contains("[BusinessMinimapMenuController::CheckMeCurrentContainerSpaceMember] Current room")) > checks));
        }

        private static void ShowAllFloorsInGrid()
        {
            Do("click " + Menu + "GridViewButton", "click " + Menu + "FloorDropDown/Options/All");
            // Five room items, with every cloned item showing an icon, mean the grid has filled
            // in.
            Player.RunUntil(() => Object.FindObjectsOfType<MinimapGridItem>().Count(i => i.name == "Item(Clone)" || i.name == "OpenSpaceItem(Clone)") == 5
                && Object.FindObjectsOfType<MinimapGridItem>().All(i => !i.name.EndsWith("(Clone)") || Icons(i.transform).Any()));
        }

        private static MinimapGridItem Item(string roomName, string version = null)
        {
            // Single throws unless exactly one active cloned item matches, so rooms with more than
            // one version need the version text.
            return Object.FindObjectsOfType<MinimapGridItem>().Single(i => i.name.EndsWith("(Clone)") && i.isActiveAndEnabled
                && i.transform.Find("Name").GetComponent<TMP_Text>().text == roomName
                && (version == null || i.transform.Find("Version").GetComponent<TMP_Text>().text == version));
        }

        private static IEnumerable<string> Icons(Transform item)
        {
            // Lists the active icons in a fixed order; each check expects exactly one.
            return new[] { "AvailableIcon", "LockIcon", "NoPermissionIcon", "FullIcon" }.Where(icon => item.Find(icon).gameObject.activeSelf);
        }

        [Fact]
        public void MN17_TheTabletsButtonOpensTheFloorWhereTheUserIsWithItsPortalsAndTheUserOnIt()
        {
            OpenMinimap("alice");

            Assert.Equal("Northwind HQ", Text(Menu + "RoomName"));
            Assert.Equal("1F", Text(Menu + "FloorDropDown/Label"));
            Assert.Equal("Floor1F", Find<RawImage>(Menu + "OneMap/Map").texture.name);
            Assert.True(IsActive(Menu + "OneMap/Map/Lobby") && IsActive(Menu + "OneMap/Map/Contoso Lab"));
            // Map markers are checked by local position: the Lobby at (0, 350, 0) and the user at
            // (50, 0, 0).
            Assert.Equal(new Vector3(0f, 350f, 0f), Player.FindPath(Menu + "OneMap/Map/Lobby").localPosition);
            Assert.True(IsActive(Menu + "OneMap/Map/Self"));
            Assert.Equal(new Vector3(50f, 0f, 0f), Player.FindPath(Menu + "OneMap/Map/Self").localPosition);

            // The map scale is expected at 3 after five zoom-ins and at 0.5 after six zoom-outs,
            // the extra clicks reaching the limits.
            Do(Enumerable.Repeat("click " + Menu + "ZoomIn", 5).ToArray());
            Assert.Equal(3f, Player.FindPath(Menu + "OneMap/Map").localScale.x);
            Do(Enumerable.Repeat("click " + Menu + "ZoomOut", 6).ToArray());
            Assert.Equal(0.5f, Player.FindPath(Menu + "OneMap/Map").localScale.x);

            Do("click " + Menu + "FloorDropDown/Options/2F");
            // Switching floor swaps the map texture and markers; the user's marker shows only on
            // the user's floor.
            Player.RunUntil(() => IsActive(Menu + "OneMap/Map/Stand-up"));
            Assert.Equal("Floor2F", Find<RawImage>(Menu + "OneMap/Map").texture.name);
            Assert.True(IsActive(Menu + "OneMap/Map/Board Room"));
            Assert.False(IsActive(Menu + "OneMap/Map/Lobby") || IsActive(Menu + "OneMap/Map/Self"));

            Do("click " + Menu + "LocateSelf");
            Player.Run(1f);
            Assert.Equal("1F", Text(Menu + "FloorDropDown/Label"));
            // LocateSelf returns to the user's floor and pans to the Self marker: at scale 0.5,
            // marker x 50 gives anchored x -25.
            Assert.Equal(new Vector2(-25f, 0f), ((RectTransform)Player.FindPath(Menu + "OneMap/Map")).anchoredPosition);

            List<CloseMinimapEvent> closed = Record<CloseMinimapEvent>();
            Do("click " + Menu + "Close");
            // One frame lets the close take effect before the menu is checked gone.
            Player.Step();
            Assert.Single(closed);
            Assert.Null(Player.FindPath(Menu.TrimEnd('/')));
        }

        [Fact]
        public void MS18_TheGridViewGroupsTheRoomsByTypeWithTheirStateAndEntersThroughTheDialog()
        {
            OpenMinimap("alice");
            ShowAllFloorsInGrid();

            // Group titles appear in this order: container, persistent rooms, session rooms.
            Assert.Equal(new[] { "Container", "Persistent room", "Session room" },
                Object.FindObjectsOfType<MinimapGridViewGroupTitle>().Where(t => t.isActiveAndEnabled).Select(t => t.transform.Find("Text").GetComponent<TMP_Text>().text));
            // Each room shows one state icon: no permission, available, locked, or full; a locked
            // room also shows a mask text.
            Assert.Equal(new[] { "NoPermissionIcon" }, Icons(Item("Contoso Lab").transform));
            Assert.Equal(new[] { "AvailableIcon" }, Icons(Item("Lobby", "Ver. 2").transform));
            Assert.Equal(new[] { "LockIcon" }, Icons(Item("Board Room").transform));
            Assert.Equal("This room is locked", Item("Board Room").transform.Find("Mask/Text").GetComponent<TMP_Text>().text);
            Assert.Equal(new[] { "FullIcon" }, Icons(Item("Stand-up").transform));
            Assert.Equal("2F", Item("Stand-up").transform.Find("Floor").GetComponent<TMP_Text>().text);

            List<AltatroUseSuperAppPortalTransitToOtherRoomEvent> portals = Record<AltatroUseSuperAppPortalTransitToOtherRoomEvent>();
            List<CloseMinimapEvent> closed = Record<CloseMinimapEvent>();
            Player.Click(Item("Stand-up").gameObject);
            Assert.Equal("Enter Stand-up?", Text(Menu + "DecisionDialog/Title"));
            Do("click " + Menu + "DecisionDialog/Enter");
            // The transit event carries the portal's room id and token and the session's dynamic
            // room id.
            Assert.Equal(("room-standup", "spc-standup", "room-standup"), (portals[0].portalModel.RoomId, portals[0].portalModel.RoomToken, portals[0].sessionData.dynamicRoomId));
            Assert.Single(closed);
        }

        [Fact]
        public void LockedRoomsAreNotEnteredAndDynamicSpacesAskNonMembersForASession()
        {
            // This user lacks permission for the Lobby's second version; a locked room opens no
            // dialog, and a dynamic space opens the join input dialog instead.
            OpenMinimap("carol");
            ShowAllFloorsInGrid();

            Assert.Equal(new[] { "NoPermissionIcon" }, Icons(Item("Lobby", "Ver. 2").transform));
            Player.Click(Item("Board Room").gameObject);
            Assert.False(IsActive(Menu + "DecisionDialog"));

            Player.Click(Item("Stand-up").gameObject);
            Assert.True(IsActive(Menu + "JoinInputDialog"));
            Assert.False(IsActive(Menu + "DecisionDialog"));
        }

        [Fact]
        public void DontShowAgainEntersRoomsWithoutTheDialogAndTheUserIsInTheRoomEntered()
        {
            OpenMinimap("alice");
            ShowAllFloorsInGrid();
            List<AltatroUseSuperAppPortalTransitToOtherRoomEvent> portals = Record<AltatroUseSuperAppPortalTransitToOtherRoomEvent>();

            Player.Click(Item("Lobby", "Ver. 1").gameObject);
            // Don't show again is ticked before entering, so the next room skips the dialog.
            Do("click " + Menu + "DecisionDialog/DontShow", "click " + Menu + "DecisionDialog/Enter");
            // the building's room is left for the Lobby's (room 1001): its scene and the room's devices come anew
            Assert.True(Player.RunUntil(() => PhotonNetwork.CurrentRoom?.Name == "1001" && IsActive("SampleCustomScene/AltatroBulletin(Clone)"), 10f));
            Assert.Equal("spc-lobby", VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token);
            // Exactly one minimap device exists after the reload.
            Assert.Single(Object.FindObjectsOfType<MinimapDevice>());
            OpenMinimapInRoom();
            Assert.Equal("Lobby", Text(Menu + "RoomName"));
            ShowAllFloorsInGrid();
            Player.Click(Item("Lobby", "Ver. 2").gameObject);

            Assert.False(IsActive(Menu + "DecisionDialog"));
            // Both entries raised the transit event, the second without a dialog.
            Assert.Equal(new[] { "spc-lobby", "spc-lobby2" }, portals.Select(p => p.portalModel.RoomToken));
        }

        [Fact]
        public void MS19_APortalButtonOpensTheRoomInformationWithACardPerVersion()
        {
            OpenMinimap("alice");

            Do("click " + Menu + "OneMap/Map/Lobby");
            // Waits until both version cards are active and show an icon.
            Player.RunUntil(() => Object.FindObjectsOfType<MinimapRoomInfoVersionCard>().Count(c => c.isActiveAndEnabled && Icons(c.transform).Any()) == 2);
            Assert.Equal("Lobby", Text(Menu + "RoomInfoPanel/Name"));
            MinimapRoomInfoVersionCard[] cards = Object.FindObjectsOfType<MinimapRoomInfoVersionCard>().Where(c => c.isActiveAndEnabled).ToArray();
            Assert.Equal(new[] { "Ver. 1", "Ver. 2" }, cards.Select(c => c.transform.Find("Version").GetComponent<TMP_Text>().text));
            // Each card must show the persistent room type and floor 1F.
            Assert.All(cards, c => Assert.Equal(("Persistent room", "1F"), (c.transform.Find("Type").GetComponent<TMP_Text>().text, c.transform.Find("Floor").GetComponent<TMP_Text>().text)));

            // Calls the panel's enter handler directly; the panel closes and the decision dialog
            // asks about the Lobby.
            Find<MinimapRoomInfoPanel>(Menu + "RoomInfoPanel").OnEnterRoomButtonClicked();
            Assert.False(IsActive(Menu + "RoomInfoPanel"));
            Assert.Equal("Enter Lobby?", Text(Menu + "DecisionDialog/Title"));
            Do("click " + Menu + "DecisionDialog/Enter");
            // Entering the Lobby lands the user in room 1001 as its host.
            Assert.True(Player.RunUntil(() => VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId == "1001" && VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.IsHost, 10f));
        }
    }
}
