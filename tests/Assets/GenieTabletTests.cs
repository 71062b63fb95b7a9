/*
 * Drives the tablet menu after sign-in through the right controller's app-menu button, a held hand
 * gesture, EventBus events and direct calls on its controllers. The class fixture shares one
 * backend among the tests, and each test signs in for itself before opening the tablet. Button
 * states are read from each button's ContentButtonController. Opened menus are found by their
 * clone paths under the tablet's middle panel or left sub layer. ProbeMenu and ProbeLayer are
 * empty menu controllers used as templates, so the react types can be checked without real menus.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using CommonComponent;
using HandTrackingRuntime;
using Tests.FriendGraph;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using VRMeeting;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.ScreenCapture;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.Table;
using Xunit;

namespace Tests.Assets
{
    /// <summary>The Genie tablet after sign-in (MN1-MN5, MN11), opened by the controller stand-in's app-menu button.</summary>
    public class GenieTabletTests : AssetsScene, IClassFixture<FriendGraphBackend>
    {
        private const string AppMenuButton = "click VRSystem/CameraRig/RightController/AppMenuButton";
        /// <summary>
        /// Path of the tablet's instantiated menu; every button and panel path is built from it.
        /// </summary>
        private const string Tablet = "MainMenuDevice/MainMenu(Clone)";

        public GenieTabletTests(FriendGraphBackend backend) : base(backend)
        {
        }

        /// <summary>
        /// The menu is looked up on each use, because the tablet exists only after it has been
        /// opened.
        /// </summary>
        private static MainMenuController TabletMenu
        {
            get { return Find<MainMenuController>(Tablet); }
        }

        private static void Press(string button)
        {
            // The click goes to the Button child of the named button under Buttons.
            Do("click " + Tablet + "/Buttons/" + button + "/Button");
        }

        private static BtnState State(string button)
        {
            // The state is read from the ContentButtonController on the named button itself, not
            // from its Button child.
            return Find<ContentButtonController>(Tablet + "/Buttons/" + button).BtnState;
        }

        [Fact]
        public void AppMenuButtonOpensTheTabletInFrontAndClosesIt()
        {
            Assert.True(SignIn("carol", "1001", "1234"));
            List<MenuOpenEvent> opened = Record<MenuOpenEvent>();
            List<GenieTabletScaledEvent> scaled = Record<GenieTabletScaledEvent>();
            List<RetrieveMainMenuEvent> retrieved = Record<RetrieveMainMenuEvent>();
            // The head is placed at 1.6 m height so the opened tablet's distance can be measured
            // from it.
            Head.position = new Vector3(1f, 1.6f, 0f);

            Do(AppMenuButton);
            Assert.True(IsActive(Tablet));
            Assert.Single(opened);
            Assert.Single(retrieved);
            Assert.Equal(Vector3.one, scaled[0].scale);
            // The tablet opens 1 m from the head, checked to three decimals.
            Assert.Equal(1f, Vector3.Distance(Head.position, TabletMenu.transform.position), 3);
            Assert.True(IsActive(Tablet + "/MiddlePanel/GenieDefaultContent(Clone)"));
            // Host control is disabled for this account, unlike the account the other tests sign
            // in with.
            Assert.Equal(BtnState.Disabled, State("HostControl"));

            List<MenuCloseEvent> closed = Record<MenuCloseEvent>();
            Do(AppMenuButton);
            Assert.False(IsActive(Tablet));
            Assert.Single(closed);
            // The second press closes the tablet, raises one close event and clears the static
            // open flag.
            Assert.False(MainMenuDevice.IsMenuOpened);
        }

        [Fact]
        public void HeldVictoryGestureOpensTheTabletSmallerAtATable()
        {
            Assert.True(SignIn("alice", "1001", "1234"));
            // A table at 0.75 m height, 1 m ahead, makes the tablet open in its smaller table
            // placement.
            new GameObject("Table", typeof(Table)).transform.position = new Vector3(0f, 0.75f, 1f);
            Head.position = new Vector3(0f, 1.2f, 0f);

            // With the last argument false, holding the gesture for a full second opens nothing.
            TrackedHands.Hold(true, "Victory", false);
            Player.Run(1f);
            Assert.Null(Player.FindPath(Tablet));

            // With the last argument true, the tablet is still absent after 0.3 s and has opened
            // by 0.6 s.
            TrackedHands.Hold(true, "Victory", true);
            Player.Run(0.3f);
            Assert.Null(Player.FindPath(Tablet));
            Player.Run(0.3f);
            TrackedHands.Release(true);

            Assert.True(IsActive(Tablet));
            // At the table the tablet opens at half scale, 0.8 m from the head horizontally and
            // 0.3 m above the floor.
            Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), TabletMenu.transform.localScale);
            Vector3 fromHead = TabletMenu.transform.position - Head.position;
            Assert.Equal(0.8f, new Vector3(fromHead.x, 0f, fromHead.z).magnitude, 3);
            Assert.Equal(0.3f, TabletMenu.transform.position.y, 3);
            Assert.Equal(BtnState.Normal, State("HostControl"));
        }

        [Fact]
        public void TabletHidesAroundOtherUiAndComesBack()
        {
            Assert.True(SignIn("alice", "1001", "1234"));
            Do(AppMenuButton);

            // Screen capture, the keyboard and the quick start guide each hide the tablet. It
            // comes back when the first two close, but after the guide closes only on an
            // OpenTabletEvent.
            EventBus.TriggerEvent(new ScreenCaptureObjectSpawnEvent());
            Assert.False(IsActive(Tablet));
            EventBus.TriggerEvent(new ScreenCaptureObjectDestroyEvent());
            Assert.True(IsActive(Tablet));

            Do("click Canvas/Launcher/Keyboard");
            Assert.False(IsActive(Tablet));
            Find<InRoomKeyboardMenuController>("Canvas/InRoomKeyboardMenu").Close();
            Assert.True(IsActive(Tablet));

            EventBus.TriggerEvent(new QuickStartGuideMenuSpawnEvent());
            EventBus.TriggerEvent(new QuickStartGuideMenuDestroyEvent(QuickStartGuideMenuDestroyEvent.RootCause.Closed));
            Assert.False(IsActive(Tablet));
            EventBus.TriggerEvent(new OpenTabletEvent());
            Assert.True(IsActive(Tablet));

            Collider collider = Find<Collider>(Tablet + "/Buttons/Mic");
            GameObject other = new GameObject("OtherPanel");
            EventBus.TriggerEvent(new UiStartDragEvent(other, Hand.Left));
            // A drag of another object turns off the tablet's button colliders until that drag
            // stops.
            Assert.False(collider.enabled);
            EventBus.TriggerEvent(new UiStopDragEvent(other, Hand.Left));
            Assert.True(collider.enabled);
        }

        [Fact]
        public void HostLocksDisableTheirButtonsAndKeepThemWhenReopened()
        {
            Assert.True(SignIn("alice", "1001", "1234"));
            Do(AppMenuButton);
            List<GeneiButtonPressEvent> pressed = Record<GeneiButtonPressEvent>();

            EventBus.TriggerEvent(new HostControlBeRequestedToLockLaserEvent(true));
            EventBus.TriggerEvent(new HostControlBeRequestedToLockEmojiEvent(true));
            EventBus.TriggerEvent(new HostControlBeRequestedToLockTeamNoteEvent(true));
            // The local mute is set first and then the host's mute request is raised; after one
            // frame all four buttons are disabled.
            VRMeetingVoiceChatManager.instance.MuteLocalPlayer(true);
            EventBus.TriggerEvent(new HostControlBeRequestedToMuteEvent(true));
            Player.Step();
            Assert.Equal(BtnState.Disabled, State("LaserPen"));
            Assert.Equal(BtnState.Disabled, State("Emoji"));
            Assert.Equal(BtnState.Disabled, State("Annotation"));
            Assert.Equal(BtnState.Disabled, State("Mic"));
            // Exactly one button press event, of the IndFront kind, is raised during these locks.
            Assert.Equal(GenieButtonReactType.IndFront, Assert.Single(pressed).reactType);

            EventBus.TriggerEvent(new HostControlBeRequestedToLockLaserEvent(false));
            // Unlocking the laser re-enables its button at once.
            Assert.Equal(BtnState.Normal, State("LaserPen"));

            // Closing and reopening keeps the locked buttons disabled and the unlocked one normal.
            Do(AppMenuButton, AppMenuButton);
            Assert.Equal(BtnState.Disabled, State("Emoji"));
            Assert.Equal(BtnState.Disabled, State("Mic"));
            Assert.Equal(BtnState.Normal, State("LaserPen"));
        }

        [Fact]
        public void ButtonPressesOpenTheirMenusWhereTheirReactTypeSays()
        {
            Assert.True(SignIn("alice", "1001", "1234"));
            Do(AppMenuButton);
            // Each template is a bare GameObject carrying the probe component, and it instantiates
            // as Probe(Clone) or Layer(Clone).
            GameObject middle = Template<ProbeMenu>("Probe");
            GameObject left = Template<ProbeLayer>("Layer");
            List<SubMenuOpenEvent> subMenus = Record<SubMenuOpenEvent>();
            List<GeneiButtonPressEvent> pressed = Record<GeneiButtonPressEvent>();
            List<LeftSubLayerCloseEvent> leftClosed = Record<LeftSubLayerCloseEvent>();

            GenieButtonController mic = Find<GenieButtonController>(Tablet + "/Buttons/Mic");
            // The Mic button is pointed at the middle panel with the probe, so its press opens the
            // probe in place of the default content.
            mic.BtnReactType = GenieButtonReactType.MiddlePanel;
            mic.ReactTargetMenuPrefab = middle;
            Press("Mic");
            Assert.Equal(BtnState.Clicked, pressed[0].btnState);
            Assert.True(IsActive(Tablet + "/MiddlePanel/Probe(Clone)"));
            Assert.False(IsActive(Tablet + "/MiddlePanel/GenieDefaultContent(Clone)"));
            Assert.Single(subMenus);

            // A second press returns the button to Normal and restores the default content.
            Press("Mic");
            Assert.Equal(BtnState.Normal, pressed[1].btnState);
            Assert.False(IsActive(Tablet + "/MiddlePanel/Probe(Clone)"));
            Assert.True(IsActive(Tablet + "/MiddlePanel/GenieDefaultContent(Clone)"));

            // The left sub layer is driven by raising press events directly: Clicked opens the
            // layer and Normal closes it.
            EventBus.TriggerEvent(new GeneiButtonPressEvent(Hand.RIGHT, new InputInfo(), BtnState.Clicked, GenieButtonReactType.LeftSubLayer, left, null, ""));
            Assert.True(IsActive(Tablet + "/LeftSubLayer/Layer(Clone)"));
            EventBus.TriggerEvent(new GeneiButtonPressEvent(Hand.RIGHT, new InputInfo(), BtnState.Normal, GenieButtonReactType.LeftSubLayer, left, null, ""));
            // The layer's removal shows on the next frame, and one close event is raised.
            Player.Step();
            Assert.Null(Player.FindPath(Tablet + "/LeftSubLayer/Layer(Clone)"));
            Assert.Single(leftClosed);

            GenieButtonController laser = Find<GenieButtonController>(Tablet + "/Buttons/LaserPen");
            laser.ReactTargetMenuPrefab = middle;
            // The laser pen keeps its own react type, which puts the probe under the right
            // controller.
            Press("LaserPen");
            Assert.Equal(Find<ControllerManager>("VRSystem/CameraRig/RightController").transform, Player.FindPath("VRSystem/CameraRig/RightController/Probe(Clone)").parent);

            // No IndFront menu exists before the event; afterwards one stands about 2 m from the
            // head.
            Assert.Null(TabletMenu.GetExistingMenuController(GenieButtonReactType.IndFront, middle));
            EventBus.TriggerEvent(new GeneiButtonPressEvent(Hand.RIGHT, new InputInfo(), BtnState.Clicked, GenieButtonReactType.IndFront, middle, null, ""));
            Assert.Equal(2f, Vector3.Distance(Head.position, TabletMenu.GetExistingMenuController(GenieButtonReactType.IndFront, middle).transform.position), 1);
        }

        [Fact]
        public void ContentBrowserFilesOpenTheirViewerInTheMiddlePanel()
        {
            Assert.True(SignIn("alice", "1001", "1234"));
            Do(AppMenuButton, "click Canvas/Launcher/ModelDebugMenu");

            const string opened = "[GeniePdfMenuController::OpenPdfFile] file name : Report.pdf, under folder : sharing/";
            // Choosing Report.pdf opens the PDF viewer in the middle panel and logs the open.
            ChooseInFileBrowser("Report.pdf");
            Assert.True(IsActive(Tablet + "/MiddlePanel/PdfViewer(Clone)"));
            Assert.Contains(opened, Logs);
            EventBus.TriggerEvent(new ScreenPreShareEvent("Report.pdf", "sharing/"));

            ChooseInFileBrowser("Photo.png");
            Assert.True(IsActive(Tablet + "/MiddlePanel/PicViewer(Clone)"));
            Assert.False(IsActive(Tablet + "/MiddlePanel/PdfViewer(Clone)"));

            ChooseInFileBrowser("Report.pdf");
            // Choosing Report.pdf again brings the PDF viewer back without a second open log line.
            Assert.Single(Logs.FindAll(l => l == opened));
            Assert.True(IsActive(Tablet + "/MiddlePanel/PdfViewer(Clone)"));

            GameObject model = new GameObject("Model", typeof(VRMeeting.Gizmo3D.ModelControl));
            // The model menu opens on this event with the given model and a scale factor of 2, and
            // the model button is set to Clicked.
            EventBus.TriggerEvent(new OpenModelMenuEvent("acc-alice", true, 2f, model, FileType.Model_Fbx));
            ModelMenuV2Controller modelMenu = Find<ModelMenuV2Controller>(Tablet + "/MiddlePanel/ModelMenu(Clone)");
            Assert.Equal(model, modelMenu.CurrentModel);
            Assert.Equal(2f, modelMenu.ScaleFactor);
            Assert.Equal(BtnState.Clicked, State("ModelMenu"));

            // Closing the model menu deactivates it, disables its button and restores the default
            // content.
            EventBus.TriggerEvent(new CloseModelMenuEvent());
            Assert.False(modelMenu.isActiveAndEnabled);
            Assert.Equal(BtnState.Disabled, State("ModelMenu"));
            Assert.True(IsActive(Tablet + "/MiddlePanel/GenieDefaultContent(Clone)"));
        }

        [Fact]
        public void DraggingTheTabletMovesItWithTheHandAndTellsOtherUi()
        {
            Assert.True(SignIn("alice", "1001", "1234"));
            Do(AppMenuButton);
            List<UiStartDragEvent> started = Record<UiStartDragEvent>();
            List<UiStopDragEvent> stopped = Record<UiStopDragEvent>();
            FaceHmdDraggable handle = Find<FaceHmdDraggable>(Tablet + "/Handle");
            Transform hand = Player.FindPath("VRSystem/CameraRig/RightController");
            Vector3 before = TabletMenu.transform.position;

            // Pointer down starts a drag with the right hand, and the hand's 0.5 m move over one
            // frame carries the tablet by the same offset.
            handle.OnPointerDown(new PointerEventData(EventSystem.current));
            hand.position += new Vector3(0.5f, 0f, 0f);
            Player.Step();
            handle.OnPointerUp(new PointerEventData(EventSystem.current));

            // One start event and one stop event are raised, naming the tablet and the right hand.
            Assert.Equal(TabletMenu.gameObject, Assert.Single(started).DragGo);
            Assert.Equal(Hand.RIGHT, Assert.Single(stopped).DragHand);
            Assert.Equal(before + new Vector3(0.5f, 0f, 0f), TabletMenu.transform.position);

            // After release the tablet follows the camera rig, so moving the rig 3 m along z moves
            // the tablet by the same amount.
            VRSystem.instance.CameraRigRoot.transform.position += new Vector3(0f, 0f, 3f);
            Player.Step();
            Assert.Equal(before + new Vector3(0.5f, 0f, 3f), TabletMenu.transform.position);
        }

        [Fact]
        public void TabletViewsShowWhatTheirControllersSet()
        {
            Assert.True(SignIn("alice", "1001", "1234"));
            Do(AppMenuButton);
            // The wait event shows the loading view with its text and marks the web protect
            // manager as waiting.
            EventBus.TriggerEvent(new WaitForRequestEvent(true, "Uploading"));
            Assert.True(IsActive(Tablet + "/Loading"));
            Assert.Equal("Uploading", Text(Tablet + "/Loading/Text"));
            Assert.True(VRMeetingWebProtectManager.instance.IsWaitingForRequest);

            const string mirroring = Tablet + "/MiddlePanel/MirroringMenu(Clone)";
            // Pressing a mirror target's button shows its mirror menu under MirrorRoot in place of
            // the other one, and the Clicked state moves with it.
            Press("Mirroring");
            Assert.Equal("Mirror web page", Text(mirroring + "/ControlPanel/Webview/ContentBtn3Template(Clone)/Hint"));
            Do("click " + mirroring + "/ControlPanel/Webview/ContentBtn3Template(Clone)/Button");
            Assert.True(IsActive(mirroring + "/MirrorRoot/WebViewMirrorMenu(Clone)"));
            Do("click " + mirroring + "/ControlPanel/BigScreen/ContentBtn3Template(Clone)/Button");
            Assert.True(IsActive(mirroring + "/MirrorRoot/BigScreenMirrorMenu(Clone)"));
            Assert.False(IsActive(mirroring + "/MirrorRoot/WebViewMirrorMenu(Clone)"));
            Assert.Equal(BtnState.Clicked, Find<ContentButtonController>(mirroring + "/ControlPanel/BigScreen/ContentBtn3Template(Clone)").BtnState);
            Assert.Equal(BtnState.Normal, Find<ContentButtonController>(mirroring + "/ControlPanel/Webview/ContentBtn3Template(Clone)").BtnState);
        }

        /// <summary>Opens the tablet's file browser and chooses the room's file by its index, as the model debug menu's Open file does.</summary>
        private static void ChooseInFileBrowser(string name)
        {
            const string browser = Tablet + "/MiddlePanel/FileBrowser(Clone)";
            for (int presses = 0; presses < 2 && !IsActive(browser); presses++)
            {
                Press("FileBrowser"); // a viewer opened from the browser leaves the button clicked: pressed again, it closes the viewer
            }
            // The file list comes from the backend's file/list endpoint, and the file is chosen by
            // its position in that list; a name missing from the list types -1.
            JsonArray files = JsonNode.Parse(Post("file/list", "{\"token\":\"spc-lobby\",\"filepath\":\"\"}"))["files"].AsArray();
            Do("type MainMenuDevice/GUI/TextField 10,100 " + files.Select(f => (string)f["name"]).ToList().IndexOf(name));
            // The Open file click is retried until the console reports success and the browser has
            // closed, for up to 10 s.
            Assert.True(Player.RunUntil(() => Do("click MainMenuDevice/GUI/Open file") == "" && !IsActive(browser), 10f));
        }

        private static GameObject Template<T>(string name) where T : Component
        {
            // The component is added at once, so the object can serve as a template that
            // instantiates together with its controller.
            return new GameObject(name, typeof(T));
        }

        /// <summary>
        /// The empty overrides give a menu controller that builds nothing, which is enough to see
        /// where the tablet places it.
        /// </summary>
        private class ProbeMenu : SubMenuController
        {
            protected override void SetMenuView(MenuView view)
            {
            }

            protected override void CreateMenuModel()
            {
            }
        }

        /// <summary>
        /// Same as ProbeMenu, but for the left sub layer.
        /// </summary>
        private class ProbeLayer : SubLayerSubMenuController
        {
            protected override void SetMenuView(MenuView view)
            {
            }

            protected override void CreateMenuModel()
            {
            }
        }
    }
}
