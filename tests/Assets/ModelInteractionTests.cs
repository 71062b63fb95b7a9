/*
 * Drives the model interaction UI through the scene player. Each test opens models through the
 * same event the content browser raises (via ModelTests.Open), then clicks paths, types into
 * fields or raises bus events. It asserts on transforms, button states, captured bus events and
 * the backend's saved room record. The constructor signs in through the base scene and points the
 * session's file room at a fresh room id, so RoomModels only sees models this test shares.
 * RoomModels posts that id and the session token to the content-room service. The small helpers
 * wrap the player's polling and path lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using CommonComponent;
using ExitGames.Client.Photon;
using Photon.Realtime;
using Tests.FriendGraph;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.Annotation;
using VRMeeting.Events.ContextMenu;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.PlacedObjects;
using VRMeeting.Events.UI;
using VRMeeting.Gizmo3D;
using VRMeeting.Menu;
using VRMeeting.Menu.ContextMenu;
using VRMeeting.PlacedObjects;
using Xunit;
using Player = UnityEngine.StandIn.Player;
using Code = VRMeeting.Multiplayer.VRMeetingMultiplayerManager.MessageCode;

namespace Tests.Assets
{
    /// <summary>
    /// The model interaction UI (MD1, MD8, MD9, MD14, MD16) on models opened as the tablet's content browser opens them,
    /// signed in, in a content room of the test's own: the model debug menu, the context menu, the tablet's model menu,
    /// the note helper and the placed-objects panel.
    /// </summary>
    public class ModelInteractionTests : AssetsScene, IClassFixture<FriendGraphBackend>
    {
        /// <summary>
        /// Scene paths of the tablet and of the model menu inside its middle panel, joined into
        /// click and lookup paths below.
        /// </summary>
        private const string Tablet = "MainMenuDevice/MainMenu(Clone)";
        private const string ModelMenu = Tablet + "/MiddlePanel/ModelMenu(Clone)";
        /// <summary>
        /// Path of the placed-objects panel; it is destroyed when the panel closes, so lookups
        /// return null afterwards.
        /// </summary>
        private const string Panel = "Canvas/PlacedObjectsPanel";
        private readonly string backendUrl;
        /// <summary>
        /// xUnit builds a new instance for each fact, so each fact gets its own empty room.
        /// </summary>
        private readonly string roomId = "room-" + Guid.NewGuid().ToString("N");

        public ModelInteractionTests(FriendGraphBackend backend) : base(backend)
        {
            // Kept for RoomModels, which queries the backend outside the scene.
            backendUrl = backend.Url;
            Assert.True(SignIn("alice", "1001", "1234"));
            // Set only after sign-in succeeds, so the shares made by the test and the RoomModels
            // queries both use this room.
            VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId = roomId;
        }

        /// <summary>
        /// Opens the file 2 m in front of the origin, then waits up to 20 s for the object to be
        /// both active and carrying a ModelControl, which means it is loaded and set up rather than
        /// just created.
        /// </summary>
        private static GameObject Model(string file, string name)
        {
            ModelTests.Open(file, new Vector3(0f, 0f, 2f));
            Assert.True(Player.RunUntil(() => IsActive(name) && Player.FindPath(name).GetComponent<ModelControl>() != null, 20f), "no " + name);
            return Player.FindPath(name).gameObject;
        }

        /// <summary>
        /// Fails the test with "timed out" if the condition does not hold within 10 s of player
        /// time.
        /// </summary>
        private static void Until(Func<bool> condition)
        {
            Assert.True(Player.RunUntil(condition, 10f), "timed out");
        }

        /// <summary>
        /// Reads a legacy UI Text; UiTextPro further down reads TextMeshPro labels instead.
        /// </summary>
        private static string UiText(string path) => Find<Text>(path).text;

        [Fact]
        public void MD9_TheOwnersTabletOpensTheModelMenuOnItsModel_WhoseButtonsScaleSwitchResetAndUnshareIt()
        {
            // Handed to Member so that the events the second client receives can be checked later
            // in the test.
            List<EventData> bobGot = new List<EventData>();
            LoadBalancingClient bob = Member("acc-bob", bobGot);
            // The tablet is opened before the model, so the new model brings up the model menu
            // with the Cat model in it.
            Do("click VRSystem/CameraRig/RightController/AppMenuButton");
            GameObject cat = Model("Cat.zip", "Cat");
            // The only record in the room is the cat's; its id is what the unshare message must
            // carry later.
            int catId = (int)RoomModels().Single()["id"];
            Until(() => IsActive(ModelMenu));
            Assert.Equal("Cat", Text(ModelMenu + "/ModelName"));
            Assert.Equal("100%", Text(ModelMenu + "/Size"));
            // While its panel is open, the tablet's model-menu genie button stays in the Clicked
            // state.
            Assert.Equal(BtnState.Clicked, MainMenuController.instance.GetGenieBtn<ModelMenuGenieButtonController>().BtnState);

            Do("click " + ModelMenu + "/Buttons/Scale1_16x/Button");
            // One sixteenth is 1/16 = 0.0625, which the label shows as 6.25%; the scale is
            // compared to 4 decimals.
            Assert.Equal("6.25%", Text(ModelMenu + "/Size"));
            Assert.Equal(0.0625f, cat.transform.localScale.x, 4);
            // Three toggles in one command list: hide gizmo, world space and snap to grid, each
            // checked on the next lines.
            Do("click " + ModelMenu + "/Buttons/Hide/Button", "click " + ModelMenu + "/Buttons/Space/Button", "click " + ModelMenu + "/Buttons/Snap/Button");
            ModelControl control = cat.GetComponent<ModelControl>();
            Assert.True(control.isHideGizmo && control.gizmoManager.isUseWorldSpace && control.gizmoManager.isSpanToGrid);
            Assert.Equal(BtnState.Clicked, Find<VRMeetingButtonController>(ModelMenu + "/Buttons/Snap").BtnState);
            // Auto-rotation runs for one second so that the rotation has moved off identity.
            Do("click " + ModelMenu + "/Buttons/AutoRot/Button", "wait 1");
            Assert.NotEqual(Quaternion.identity, cat.transform.rotation);
            // Auto-rotation is switched off before Reset, so nothing turns the model again after
            // it is reset.
            Do("click " + ModelMenu + "/Buttons/AutoRot/Button", "click " + ModelMenu + "/Buttons/Reset/Button");
            Assert.Equal(Quaternion.identity, cat.transform.rotation);
            // Reset also returns the scale from 6.25% to 100%.
            Assert.Equal("100%", Text(ModelMenu + "/Size"));

            List<FileBrowserOpenCommandEvent> browserOpened = new List<FileBrowserOpenCommandEvent>();
            // The listener is registered before Unshare is clicked, so the browser-open command
            // raised by the click is captured; exactly one is expected.
            EventBus.StartListeningEvent<FileBrowserOpenCommandEvent>(browserOpened.Add);
            Do("click " + ModelMenu + "/Buttons/Unshare/Button");
            Assert.False(cat.activeSelf);
            // The unshared model is no longer the viewing device's current model.
            Assert.Null(ModelViewingDevice.instance.CurrentModel);
            Assert.Single(browserOpened);
            // off the room: its record goes, then the members are told to take their copies off; another model does not bring it back
            Until(() => bobGot.Any(e => e.Code == (byte)Code.UnShare3DModel), bob);
            Assert.Empty(RoomModels());
            // The unshare message's payload is an object array whose first element is the model's
            // record id.
            Assert.Equal(catId, (int)((object[])bobGot.Last().CustomData)[0]);
            GameObject chair = Model("Chair_windows.ab", "Chair");
            // Opening another model must not reactivate the unshared cat.
            Assert.False(cat.activeSelf);

            // a member unsharing takes the copy here off
            bob.OpRaiseEvent((byte)Code.UnShare3DModel, new object[] { (int)RoomModels().Single()["id"] }, new RaiseEventOptions(), SendOptions.SendReliable);
            Until(() => !chair.activeSelf, bob);
        }

        [Fact]
        public void MD1_TheDebugMenuOpensTheTablet_TurnsTheTouchpadOff_OpensAFileByIndex_ScalesAndClosesTheModel()
        {
            // The debug menu's buttons are addressed by their labels under MainMenuDevice/GUI.
            Do("click Canvas/Launcher/ModelDebugMenu", "click MainMenuDevice/GUI/Open Menu");
            Assert.True(IsActive(Tablet));
            // Opening the tablet from the debug menu also switches the touchpad hotkeys off.
            Assert.False(VRMeetingControllerHotKeyManager.instance.IsTouchPadEnabled);
            Do("click MainMenuDevice/GUI/Open File Browser");
            FileBrowserController browser = Find<FileBrowserController>(Tablet + "/MiddlePanel/FileBrowser(Clone)");
            // The browser's private file list is read through reflection; the wait below covers
            // the time until the listing arrives.
            FieldInfo filesField = typeof(FileBrowserController).GetField("files", BindingFlags.NonPublic | BindingFlags.Instance);
            Until(() => ((FileOpUiEvents.SingleFileData[])filesField.GetValue(browser)).Length > 0);
            // The debug menu opens files by their position in that list, so Cat.zip's index is
            // typed into the field at 10,100.
            int index = Array.FindIndex((FileOpUiEvents.SingleFileData[])filesField.GetValue(browser), f => f.name == "Cat.zip");

            Do("type MainMenuDevice/GUI/TextField 10,100 " + index, "click MainMenuDevice/GUI/Open file");
            // The test also waits for exactly one ModelControl, so modelControls[0] is known to be
            // the cat.
            Until(() => IsActive("Cat") && ModelControl.modelControls.Count == 1);
            GameObject cat = ModelControl.modelControls[0].gameObject;
            Do("click MainMenuDevice/GUI/Scale 2x");
            // Scale 2x starting from 1 gives a local scale of 2.
            Assert.Equal(2f, cat.transform.localScale.x);
            Do("click MainMenuDevice/GUI/Close Model");
            Assert.False(cat.activeSelf);
        }

        [Fact]
        public void MD8_TheContextMenuComesInFrontOfTheHeadset_OneAtATime_ScalesByItsButtons_AndMovesFasterWhileHeld()
        {
            GameObject chair = Model("Chair_windows.ab", "Chair");
            GameObject cat = Model("Cat.zip", "Cat");
            List<GameObject> opened = new List<GameObject>();
            List<GameObject> closed = new List<GameObject>();
            EventBus.StartListeningEvent<ModelContextMenuOpenedEvent>(e => opened.Add(e.model));
            EventBus.StartListeningEvent<ModelContextMenuClosedEvent>(e => closed.Add(e.model));

            // Toggling opens the chair's menu; the launcher button then opens one for the cat,
            // which closes the chair's first. The result is opened = [chair, cat], closed =
            // [chair], and a count of 1.
            EventBus.TriggerEvent(new ToggleModelContextMenuEvent(chair));
            Do("click Canvas/Launcher/ModelContextMenu");
            Assert.Equal(new[] { chair, cat }, opened);
            Assert.Equal(new[] { chair }, closed);
            Assert.Equal(1, VRMeetingModelContextMenuManager.Instance.GetContextMenuCount());
            Transform head = VRSystem.instance.HmdManager.CameraEyeObj.transform;
            GameObject menu = UnityEngine.Object.FindObjectsOfType<ModelContextMenuController>().Single().gameObject;
            // The menu is placed 1 m along the headset's forward and 0.25 m lower; Unity's Vector3
            // == tolerates tiny float differences.
            Assert.True(head.position + head.forward * 1f + Vector3.up * -0.25f == menu.transform.position, "menu at " + menu.transform.position + ", head at " + head.position);
            // The transform sub-menu starts hidden when the context menu opens.
            Assert.False(IsActive("ModelContextMenu(Clone)/TransformMenu"));

            Do("click ModelContextMenu(Clone)/Scale_2");
            // Scale_2 shows 200%, and Scale_1_16 shows 6.25%, matching the tablet menu's format.
            Assert.Equal("200%", UiTextPro("ModelContextMenu(Clone)/Ratio"));
            Do("click ModelContextMenu(Clone)/Scale_1_16");
            Assert.Equal("6.25%", UiTextPro("ModelContextMenu(Clone)/Ratio"));
            // The scale goes back to 1 before the transform tests, so the ScaleRatio range checked
            // later starts from 100%.
            Do("click ModelContextMenu(Clone)/Scale_1");

            // the transform sub-menu on the open menu's model: a held button moves it faster and faster
            EventBus.TriggerEvent(new OpenModelTransformMenuEvent(cat));
            // A short wait lets the sub-menu appear before its buttons are clicked.
            Do("wait 0.1");
            Assert.True(IsActive("ModelContextMenu(Clone)/TransformMenu"));
            float x = cat.transform.position.x;
            // Held for one second, the accelerating move covers between 3 and 4 units along x.
            Do("click ModelContextMenu(Clone)/TransformMenu/PositionXUp 1");
            Assert.InRange(cat.transform.position.x - x, 3f, 4f);
            // Half a second on ScaleDown leaves the ratio between 0.8 and 0.95.
            Do("click ModelContextMenu(Clone)/TransformMenu/ScaleDown 0.5");
            Assert.InRange(cat.GetComponent<ModelControl>().ScaleRatio, 0.8f, 0.95f);
            Assert.EndsWith("%", UiTextPro("ModelContextMenu(Clone)/Ratio"));

            // Close removes the menu, and the manager's count returns to zero.
            Do("click ModelContextMenu(Clone)/Close", "wait 0.1");
            Assert.False(IsActive("ModelContextMenu(Clone)"));
            Assert.Equal(0, VRMeetingModelContextMenuManager.Instance.GetContextMenuCount());

            EventBus.TriggerEvent(new ToggleModelContextMenuEvent(cat));
            // A menu that is open when the app leaves the model-unloading state is closed by that
            // exit.
            EventBus.TriggerEvent(new ExitedAppStateEvent((int)AppState.VRMeetingUnloadingModel));
            Assert.False(VRMeetingModelContextMenuManager.Instance.IsAnyContextMenuOpened());
        }

        private static string UiTextPro(string path) => Find<TMPro.TMP_Text>(path).text;

        [Fact]
        public void MD14_NoteButtonsAndAnnotationHoversSwitchTheControllersModel_AndTheLastNoteModeOffSwitchesItBack()
        {
            // The note helper must be present in the scene, because it is what switches the
            // controller models for note modes.
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<VRMeeting.Note.NoteDeviceControllerModelHelper>());
            ControllerModel right = Find<ControllerModel>("VRSystem/CameraRig/RightController");
            ControllerModel left = Find<ControllerModel>("VRSystem/CameraRig/LeftController");

            // With no note mode on, a hover leaves the right controller at Default.
            EventBus.TriggerEvent(new AnnotationHoverEvent(Hand.RIGHT, true, false));
            Assert.Equal(ControllerModel.Mode.Default, right.CurrentMode);

            // Both note modes are switched on through tablet button presses.
            NoteButton("BtnPersonalNote", BtnState.Clicked);
            NoteButton("BtnTeamNote", BtnState.Clicked);
            EventBus.TriggerEvent(new AnnotationHoverEvent(Hand.RIGHT, true, false));
            Assert.Equal(ControllerModel.Mode.Note, right.CurrentMode);
            Assert.Equal(ControllerModel.Mode.Default, left.CurrentMode);
            EventBus.TriggerEvent(new AnnotationHoverEvent(Hand.Left, true, true));
            Assert.Equal(ControllerModel.Mode.Default, left.CurrentMode);

            // Turning off one of the two modes keeps the Note model; only turning off the last one
            // switches it back.
            NoteButton("BtnTeamNote", BtnState.Unclicked);
            Assert.Equal(ControllerModel.Mode.Note, right.CurrentMode);
            NoteButton("BtnPersonalNote", BtnState.Unclicked);
            Assert.Equal(ControllerModel.Mode.Default, right.CurrentMode);
        }

        private static void NoteButton(string buttonId, BtnState state)
        {
            // Raises the press as a middle-panel genie button with the given id and the given
            // state.
            EventBus.TriggerEvent(new GeneiButtonPressEvent(Hand.RIGHT, new InputInfo(), state, GenieButtonReactType.MiddlePanel, null, null, buttonId));
        }

        /// <summary>A whiteboard or document of the room, which the repo's content windows and whiteboards would return.</summary>
        private class RoomObjectInfo : PlacedObjectInfo
        {
            /// <summary>
            /// Counts EmitRemoveEvent calls, so the panel's removals can be checked without real
            /// windows or whiteboards.
            /// </summary>
            public int removed;

            public RoomObjectInfo(string objectName, bool isPublic) : base(objectName, isPublic)
            {
            }

            public override void EmitRemoveEvent()
            {
                removed++;
            }
        }

        [Fact]
        public void MD16_ThePanelListsThePlacedObjectsSorted_RemovesThemAfterItsDialog_AndClearsTheRoomOnRemoveAllPublic()
        {
            Model("Cat.zip", "Cat");
            GameObject chair = Model("Chair_windows.ab", "Chair");
            RoomObjectInfo report = new RoomObjectInfo("Report.pdf", true);
            RoomObjectInfo sketch = new RoomObjectInfo("Sketch", false);
            RoomObjectInfo board = new RoomObjectInfo("Board", false);
            // Each retrieve request is answered at once with fixed infos, so the panel lists them
            // next to the room's models.
            EventBus.StartListeningEvent<RetrieveContentWindowPlacedInfosEvent>(e => EventBus.TriggerEvent(new ReturnDocumentPlacedInfosEvent(new List<PlacedObjectInfo> { report })));
            EventBus.StartListeningEvent<RetrieveWhiteboardPlacedInfosEvent>(e => EventBus.TriggerEvent(new ReturnWhiteboardPlacedInfosEvent(new List<PlacedObjectInfo> { sketch, board })));
            Assert.NotEmpty(RoomModels());

            Do("click Canvas/Launcher/PlacedObjects", "wait 0.2");
            // The public list puts the document ahead of the two models; the private list orders
            // Board before Sketch although Sketch was added first.
            Assert.Equal(new[] { "Report.pdf", "Cat.zip", "Chair" }, Names("PublicList"));
            Assert.Equal(new[] { "Board", "Sketch" }, Names("PrivateList"));

            // Item 2 is the chair; selecting it turns its toggle on and fills the preview with a
            // thumbnail and a Transform button.
            Do("click " + Panel + "/Dashboard/PublicList/Item 2");
            Assert.True(Find<Toggle>(Panel + "/Dashboard/PublicList/Item 2").isOn);
            Assert.NotNull(Find<RawImage>(Panel + "/Dashboard/Preview/Thumbnail").texture);
            Assert.True(IsActive(Panel + "/Dashboard/Preview/Transform"));
            // Remove asks first; only the dialog's Positive button removes the object and
            // deactivates the chair.
            Do("click " + Panel + "/Dashboard/Preview/Remove");
            Assert.Equal("Remove object?", UiText(Panel + "/Dialog/Title"));
            Assert.Equal("Chair will be removed.", UiText(Panel + "/Dialog/Content"));
            Do("click " + Panel + "/Dialog/Positive", "wait 0.1");
            Assert.False(chair.activeSelf);
            Assert.Equal(new[] { "Report.pdf", "Cat.zip" }, Names("PublicList"));
            // After the removal, the preview moves on to the next public entry, Cat.zip.
            Assert.Equal("Cat.zip", UiText(Panel + "/Dashboard/Preview/Name"));

            // Negative closes the dialog and removes nothing.
            Do("click " + Panel + "/Dashboard/PrivateRemoveAll", "click " + Panel + "/Dialog/Negative");
            Assert.False(IsActive(Panel + "/Dialog"));
            Assert.Equal(0, sketch.removed);

            // Remove-all on the public list warns that the removal applies to everyone.
            Do("click " + Panel + "/Dashboard/PublicRemoveAll");
            Assert.Equal("All public objects will be removed for everyone.", UiText(Panel + "/Dialog/Content"));
            Do("click " + Panel + "/Dialog/Positive");
            // The backend's records are polled until they are gone; the document's info is removed
            // once and the cat is hidden.
            Until(() => RoomModels().Count == 0);
            Assert.Equal(1, report.removed);
            Assert.False(IsActive("Cat"));
            Assert.Empty(Names("PublicList"));
            // With the public list empty, the preview falls to the first private entry.
            Assert.Equal("Board", UiText(Panel + "/Dashboard/Preview/Name"));

            // Once the private list is also cleared, the Empty view replaces the dashboard.
            Do("click " + Panel + "/Dashboard/PrivateRemoveAll", "click " + Panel + "/Dialog/Positive", "wait 0.1");
            Assert.Equal(1, sketch.removed);
            Assert.True(IsActive(Panel + "/Empty"));
            Assert.False(IsActive(Panel + "/Dashboard"));

            List<OpenRolesAndPermissionPanelEvent> rolesOpened = new List<OpenRolesAndPermissionPanelEvent>();
            EventBus.StartListeningEvent<OpenRolesAndPermissionPanelEvent>(rolesOpened.Add);
            // Back opens the roles-and-permission panel and destroys the placed-objects panel.
            Do("click " + Panel + "/Back", "wait 0.1");
            Assert.Single(rolesOpened);
            Assert.Null(Player.FindPath(Panel));
        }

        [Fact]
        public void MD16_TheTransformButtonOpensTheContextMenusTransformMenuOnTheFocusedModel_AndClosesThePanel()
        {
            GameObject cat = Model("Cat.zip", "Cat");
            // Item 0 is the only model; Transform closes the panel and opens the context menu's
            // transform sub-menu on that model.
            Do("click Canvas/Launcher/PlacedObjects", "wait 0.2", "click " + Panel + "/Dashboard/PublicList/Item 0", "click " + Panel + "/Dashboard/Preview/Transform", "wait 0.1");
            Assert.Null(Player.FindPath(Panel));
            Assert.True(VRMeetingModelContextMenuManager.Instance.IsContextMenuOpened(cat));
            Assert.True(IsActive("ModelContextMenu(Clone)/TransformMenu"));
        }

        [Fact]
        public void MD16_TheRoomsContentWindowsAreListed_PublishedOnesPublic_AndRemovingThemClosesThem()
        {
            ContentWindowTests.OpenPdf();
            ContentWindowTests.OpenPic();
            Do("click PdfWindow/StatusBar/ControlBar/Publish");
            // Publishing makes the PDF window public; the picture window stays private.
            Until(() => Find<VRMeeting.NORVATEC.UI.ContentWindow.NORVATECContentWindowBaseController>("PdfWindow").IsPublished);
            Do("click Canvas/Launcher/PlacedObjects", "wait 0.2");
            Assert.Equal(new[] { "Report.pdf" }, Names("PublicList"));
            Assert.Equal(new[] { "Photo.png" }, Names("PrivateList"));

            Do("click " + Panel + "/Dashboard/PublicRemoveAll", "click " + Panel + "/Dialog/Positive", "wait 0.1");
            // Public remove-all closes only the published PDF window.
            Assert.Equal((false, true), (IsActive("PdfWindow"), IsActive("PicWindow")));
            Do("click " + Panel + "/Dashboard/PrivateList/Item 0", "click " + Panel + "/Dashboard/Preview/Remove", "click " + Panel + "/Dialog/Positive", "wait 0.1");
            // After the private item is removed, reopening the panel shows its Empty view.
            Do("click " + Panel + "/Close", "wait 0.1", "click Canvas/Launcher/PlacedObjects", "wait 0.2");
            Assert.Equal((false, true), (IsActive("PicWindow"), IsActive(Panel + "/Empty")));
        }

        private static string[] Names(string list)
        {
            // Inactive children and children without a list unit are skipped; the names come back
            // in hierarchy order from each unit's Name text.
            Transform t = Player.FindPath(Panel + "/Dashboard/" + list);
            return t.Cast<Transform>().Where(unit => unit.gameObject.activeSelf && unit.GetComponent<PlacedObjectPanelListUnit>() != null)
                .Select(unit => unit.Find("Name").GetComponent<Text>().text).ToArray();
        }

        private JsonArray RoomModels()
        {
            // The JSON body is built by concatenation from the test's room id and the session
            // token.
            string body = "{\"roomId\":\"" + roomId + "\",\"token\":\"" + VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token + "\"}";
            using (HttpClient http = new HttpClient())
            {
                string answer = http.PostAsync(backendUrl + "/webservice/content-room", new StringContent(body, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
                // The answer's data field is itself a JSON string, so it is parsed a second time
                // to reach the models array.
                return JsonNode.Parse((string)JsonNode.Parse(answer)["data"])["models"].AsArray();
            }
        }
    }
}
