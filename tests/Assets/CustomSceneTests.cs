/*
 * Tests that sign in to the seeded custom-scene room and check the sample scene the client builds
 * from its authored units. Each test calls Load first, then finds objects under the scene root
 * through At or Player.FindPath. It drives the scene by raising EventBus events, clicking objects,
 * moving the camera rig and advancing time with Player.Run. Results are read from components,
 * active flags, serialized JSON and the captured Logs. The FriendGraphBackend fixture is handed to
 * the AssetsScene base, so the tests in this class share one backend.
 */
using System.Collections.Generic;
using CommonComponent;
using GarveRex.Events;
using GarveRex.Models;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.Video;
using VRMeeting;
using VRMeeting.Table;
using VRMeeting.Table.FixedChair;
using VRMeeting.Teleport;
using Tests.FriendGraph;
using Xunit;

namespace Tests.Assets
{
    /// <summary>The custom scenes (VS1-VS15): the sample custom scene the start loads on entering a custom-scene room, built by AltatroCustomSceneManager from its units and entries.</summary>
    public class CustomSceneTests : AssetsScene, IClassFixture<FriendGraphBackend>
    {
        /// <summary>
        /// Prefix that At and the path lookups prepend, so the tests can name objects relative to
        /// the scene root. The trailing slash is what joins the prefix to the child path.
        /// </summary>
        private const string Scene = "SampleCustomScene/";

        public CustomSceneTests(FriendGraphBackend backend) : base(backend)
        {
        }

        /// <summary>Enters the seeded custom-scene room (2002), whose sign-in loads its scene.</summary>
        private static void Load() => Assert.True(SignIn("bob", "2002", "abcd"));

        /// <summary>
        /// The null-conditional yields null instead of throwing when the path finds nothing, which
        /// lets tests assert that an authored spot was removed.
        /// </summary>
        private static GameObject At(string path) => Player.FindPath(Scene + path)?.gameObject;

        /// <summary>
        /// Write-only property that moves the camera rig root. The area trigger test uses it to
        /// place the user inside or outside the trigger between frames.
        /// </summary>
        private static Vector3 RigPosition
        {
            set => VRSystem.instance.CameraRigRoot.transform.position = value;
        }

        [Fact]
        public void VS1_UnitsRaiseTheirEventsWithTheirFieldsAndTheirObject()
        {
            List<object> raised = new List<object>();
            // Listeners are registered before Load so that events raised while the scene loads are
            // captured, in the order they were raised. The indexes below assume the order portal,
            // URL link, deep link, interact.
            EventBus.StartListeningEvent<AddPortalButton>(raised.Add);
            EventBus.StartListeningEvent<AddUrlLinkButton>(raised.Add);
            EventBus.StartListeningEvent<AddDeepLinkButton>(raised.Add);
            EventBus.StartListeningEvent<AddInteractButton>(raised.Add);
            Load();

            AddPortalButton portal = Assert.IsType<AddPortalButton>(raised[0]);
            // Comparing one tuple checks the tag id and all three object names in a single assert.
            Assert.Equal((7u, "Portal", "PortalSpot", "OpenedPressed"), (portal.deepLinkTagId, portal.theGameobject.name, portal.portalObject.name, portal.openedPressedButton.name));
            Assert.Equal("https://example.com/agenda", Assert.IsType<AddUrlLinkButton>(raised[1]).url);
            Assert.Equal("com.example.whiteboard", Assert.IsType<AddDeepLinkButton>(raised[2]).packageName);
            AddInteractButton button = Assert.IsType<AddInteractButton>(raised[3]);
            Assert.Equal(("lamp-switch", "Lamp", "Lamp"), (button.uniqueID, button.theGameobject.name, button.boxCollider.gameObject.name));
            // ConvertAll maps each reaction to its type, so both the set of reactions and their
            // order must match.
            Assert.Equal(new[] { InteractType.PlayAudio, InteractType.ShowObject }, button.listReaction.ConvertAll(r => r.interactType));
            Assert.True(button.listTimeLineEvent[0].startEvent);
        }

        [Fact]
        public void VS2_TeleportAndNonTeleportAreasTakeTheirTagOnTheTeleportLayer()
        {
            Load();

            Assert.Equal(TeleportingTag.Valid, At("Floor").GetComponent<TeleportableObject>().CurrentTeleportingTag);
            Assert.Equal(TeleportingTag.Invalid, At("Pillar").GetComponent<TeleportableObject>().CurrentTeleportingTag);
            Assert.Equal(LayerMask.NameToLayer("Teleport"), At("Pillar").layer);
        }

        [Fact]
        public void VS3_SpawnPointsKeepTheirPoseAndNoNegativeRadius()
        {
            Load();
            // An extra spawn point with a negative radius. After it is added, the loaded scene's
            // two points plus this one give three components, and the last one must report radius
            // 0 rather than -1.
            GameObject extra = new GameObject("Extra");
            extra.transform.position = new Vector3(2f, 0f, 3f);
            EventBus.TriggerEvent(new AddSpawLocation(At("SpawnPoints"), new List<SpawInfo> { new SpawInfo { go = extra, radius = -1f } }));

            VRMeetingAvatarSpawnInfo[] points = At("SpawnPoints").GetComponents<VRMeetingAvatarSpawnInfo>();
            Assert.Equal(3, points.Length);
            Assert.Equal((new Vector3(1f, 0f, -2f), 0.5f), (points[1].avatarSpawnPosition, points[1].avatarSpawnRadius));
            Assert.Equal((new Vector3(2f, 0f, 3f), 0f), (points[2].avatarSpawnPosition, points[2].avatarSpawnRadius));
        }

        [Fact]
        public void VS4_TwoBigScreensTakeTheAuthorsPlaceAndAThirdIsRefused()
        {
            Load();

            Transform screens = Player.FindPath(Scene + "Screens");
            // Names counts only active children, so this list shows what is visible: the kept
            // authored screen and two spawned big screens. The log lines below show that a third
            // request hit the limit.
            Assert.Equal(new[] { "ScreenC", "BigScreenRoot(Clone)", "BigScreenRoot(Clone)" }, Names(screens));
            Assert.Equal(new Vector3(-2f, 1.5f, 4f), At("Screens/BigScreenRoot(Clone)").transform.localPosition);
            Assert.Contains("[AltatroCustomSceneManager]:[OnAddBigScreen]: index : 1", Logs);
            Assert.Contains("[AltatroCustomSceneManager]:[OnAddBigScreen]: max limit", Logs);
        }

        [Fact]
        public void VS5_TheTableSeatsSitOnTheAuthorsChairsInOrder()
        {
            Load();

            Assert.NotNull(At("Table").GetComponent<AlwaysOnTableHandler>());
            // GetComponentsInChildren follows the hierarchy order, so seats[1] is the second
            // authored chair. It must carry seat index 1 and the world position of Chair2.
            TeleportableSeat[] seats = At("Table").GetComponentsInChildren<TeleportableSeat>();
            Assert.Equal(2, seats.Length);
            Assert.Equal((1, new Vector3(-4f, 0f, 2f), TeleportingTag.Valid), (seats[1].SeatIndex, seats[1].transform.position, seats[1].CurrentTeleportingTag));
            Assert.Equal(1, At("Table/Chair2").GetComponent<ChairHelper>().SeatIndex);
        }

        [Fact]
        public void VS6_ChairStylesGoToOneChairStyleDeviceByRegion()
        {
            Load();
            // Adds a second region after load. Assert.Single then proves the existing device was
            // reused instead of a new one being created.
            EventBus.TriggerEvent(new AddChairStyle(At("Regions"), new List<ChairStyle> { new ChairStyle { regionId = "Lobby", chairStyleType = ChairStyleType.Stool } }));

            AvatarChairStyleDevice device = Assert.Single(Object.FindObjectsOfType<AvatarChairStyleDevice>());
            Assert.Equal("SampleCustomScene", device.transform.parent.name);
            // JsonUtility serializes the device's region list in order, so the authored Stage
            // entry comes first and the added Lobby entry is appended after it.
            Assert.Contains("{\"regionId\":\"Stage\",\"chairId\":\"Sofa\"},{\"regionId\":\"Lobby\",\"chairId\":\"Stool\"}", JsonUtility.ToJson(device));
        }

        [Fact]
        public void VS7_SubregionsAndRoomSoundGetOneDeviceEach()
        {
            Load();
            // Both events target Table, yet the single devices found are still on Regions. This
            // shows that later requests do not create a second device.
            EventBus.TriggerEvent(new AddSubRegion(At("Table")));
            EventBus.TriggerEvent(new AddRoomSoundSetting(At("Table"), At("Props/Music").GetComponent<AudioSource>(), new List<AudioRegionSetting>()));

            Assert.Equal("Regions", Assert.Single(Object.FindObjectsOfType<VRMeeting.RoomSubregion.SubregionDevice>()).name);
            RoomSoundSettingDevice sound = Assert.Single(Object.FindObjectsOfType<RoomSoundSettingDevice>());
            Assert.Equal("Regions", sound.name);
            // JsonUtility writes a referenced UnityEngine.Object as its instance id, so finding
            // that id proves the device holds the Music AudioSource.
            Assert.Contains(At("Props/Music").GetComponent<AudioSource>().GetInstanceID().ToString(), JsonUtility.ToJson(sound));
        }

        [Fact]
        public void VS8_ThePortalButtonOpensAndClosesThePortalOfItsDeepLink()
        {
            Load();
            const string portal = "CustomSceneOpenPortalSwitcherObj(Clone)/";

            // The authored portal spot is gone after load, and the Portal object shows only its
            // Normal look.
            Assert.Null(At("PortalSpot"));
            Assert.Equal(new[] { "Normal" }, Names(Player.FindPath(Scene + "Portal")));
            // Clicking Closed swaps the visible look to OpenedNormal, and clicking Opened restores
            // Normal.
            Do("click " + Scene + portal + "Closed");
            Assert.Equal(new[] { "OpenedNormal" }, Names(Player.FindPath(Scene + "Portal")));
            Do("click " + Scene + portal + "Opened");
            Assert.Equal(new[] { "Normal" }, Names(Player.FindPath(Scene + "Portal")));
        }

        [Fact]
        public void VS9_DirectLinksOpenTheirAddressOrLaunchTheirApp()
        {
            Load();
            List<Transform> links = new List<Transform>();
            // Enumerating the transform visits only direct children of the scene root, which is
            // where the direct-link clones are placed.
            foreach (Transform child in Player.FindPath("SampleCustomScene"))
            {
                if (child.name == "CustomSceneDirectLinkObj(Clone)")
                {
                    links.Add(child);
                }
            }

            Assert.Equal(new Vector3(0.4f, 0.2f, 0.1f), links[0].GetComponent<BoxCollider>().size);
            Player.Click(links[0].gameObject);
            Player.Click(links[1].gameObject);
            // The URL link opens its address as given, while the deep link is turned into a market
            // launch URL built from its package name.
            Assert.Contains("[Application][OpenURL] https://example.com/agenda", Logs);
            Assert.Contains("[Application][OpenURL] market://launch?id=com.example.whiteboard", Logs);
        }

        [Fact]
        public void VS10_TheTransferButtonTakesTheUserToItsDestination()
        {
            Load();

            Do("click " + Scene + "CustomSceneTransferObj(Clone)");
            // The click moves the camera rig root straight to the destination position.
            Assert.Equal(new Vector3(6f, 0f, 5f), VRSystem.instance.CameraRigRoot.transform.position);
        }

        [Fact]
        public void VS11_BulletinAndDecoWallTemplatesReplaceTheAuthorsSpots()
        {
            Load();

            Assert.Null(At("BulletinSpot"));
            Assert.Null(At("DecoSpot"));
            Assert.Equal("lobby", At("AltatroBulletin(Clone)/Tag").GetComponent<TMP_Text>().text);
            Assert.Equal(new Vector3(3f, 1f, 5f), At("AltatroDecoWall(Clone)").transform.position);
            // The last argument compares to 3 decimal places, allowing for float error in
            // eulerAngles.
            Assert.Equal(180f, At("AltatroDecoWall(Clone)").transform.eulerAngles.y, 3);
        }

        [Fact]
        public void VS12_TheInteractiveButtonShowsItsLooksAndSetsOffItsReactions()
        {
            Load();
            const string button = "Lamp/CustomSceneInteractButton(Clone)";

            // The Lamp's own collider is turned off, so clicks land on the spawned button's
            // collider instead.
            Assert.False(At("Lamp").GetComponent<BoxCollider>().enabled);
            Assert.Equal(new Vector3(0.4f, 0.2f, 0.1f), At(button).GetComponent<BoxCollider>().size);
            Assert.Equal(new[] { "Normal", "CustomSceneInteractButton(Clone)" }, Names(At("Lamp").transform));
            Do("click " + Scene + button);
            Assert.True(At("Props/Light").activeSelf);
            Assert.True(At("Props/Music").GetComponent<AudioSource>().isPlaying);
            Assert.Contains("[TimeLineEventController][StartTimeLine] show", Logs);
        }

        [Fact]
        public void VS13_TheAreaTriggerFiresOnEnteringAndAgainOnlyAfterLeavingBeyondTheResetRadius()
        {
            Load();
            // Counts exact matches of the trigger's log line. Each count is one firing.
            int fired() => Logs.FindAll(l => l == "[AreaTriggerController][Trigger] stage").Count;

            // Trace: entering at z=5 fires the first time. Stepping out to z=3.5 (1.5 units away)
            // and back does not fire again. Stepping out to z=2 (3 units away) and back fires
            // again, giving 2. Each Player.Run(0.1f) lets frames run so the trigger sees the new
            // position.
            RigPosition = new Vector3(6f, 0f, 5f);
            Player.Run(0.1f);
            Assert.True(At("Props/Web").activeSelf);
            RigPosition = new Vector3(6f, 0f, 3.5f);
            Player.Run(0.1f);
            RigPosition = new Vector3(6f, 0f, 5f);
            Player.Run(0.1f);
            Assert.Equal(1, fired());
            RigPosition = new Vector3(6f, 0f, 2f);
            Player.Run(0.1f);
            RigPosition = new Vector3(6f, 0f, 5f);
            Player.Run(0.1f);
            Assert.Equal(2, fired());
        }

        [Fact]
        public void VS14_TheTimelineActsAtEachReactionsSecondInTimeOrder()
        {
            Load();

            // Trace: after 1.1 s the banner is shown but the video has not started. At 2.1 s the
            // video is playing. At 3.1 s the banner is hidden again.
            At("Show").GetComponent<VRMeeting.Interact.TimeLineEventController>().StartTimeLine();
            Player.Run(1.1f);
            Assert.True(At("Props/Banner").activeSelf);
            Assert.False(At("Props/Screen").GetComponent<VideoPlayer>().isPlaying);
            Player.Run(1f);
            Assert.True(At("Props/Screen").GetComponent<VideoPlayer>().isPlaying);
            Player.Run(1f);
            Assert.False(At("Props/Banner").activeSelf);
        }

        [Fact]
        public void VS15_ThePolygonStreamModelStreamsWithTheAuthorsSettings()
        {
            Load();

            StreamingModel model = At("Model/StreamModel(Clone)").GetComponent<StreamingModel>();
            // The source URL is built from the backend address, so the test passes whatever host
            // the test server uses.
            Assert.Equal(Host.Program.BackendUrl + "/files/sample", model.sourceUrl);
            Assert.Same(At("Model/StreamController(Clone)").GetComponent<StreamController>(), model.streamController);
            // Checks the authored triangle budget and that time slicing is off on the spawned
            // controller.
            Assert.Equal((50000, false), (model.streamController.streamControllerInitOptions.TriangleBudget, model.streamController.streamControllerMonobehaviourConfiguration.timeSlicing));
            // Waits up to 30 seconds of run time for a child named "0" to appear under the model,
            // which shows that streamed content arrived.
            Assert.True(Player.RunUntil(() => model.transform.Find("0") != null, 30f));
        }

        /// <summary>
        /// Returns the names of active direct children in hierarchy order. Inactive looks are
        /// skipped, so a swapped button state shows only its current look.
        /// </summary>
        private static string[] Names(Transform parent)
        {
            List<string> names = new List<string>();
            foreach (Transform child in parent)
            {
                if (child.gameObject.activeSelf)
                {
                    names.Add(child.name);
                }
            }
            return names.ToArray();
        }
    }
}
