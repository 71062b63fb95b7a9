/*
 * Exercises the 3D model pipeline end to end against the local backend. Models are opened by
 * raising the same Open3DModelFileEvent the content browser raises, then the tests check the
 * loaded objects, the files and metadata under persistentDataPath, the backend's room records, log
 * lines and multiplayer messages. BuildScene resets the player, clears the event bus's handler
 * table, rebuilds the host scene and signs in. It also records logs, file request errors and
 * Play3DModel events into per-instance lists. The constructor deletes the download folders so the
 * disk cache starts empty. A second Photon client can join the same room; Until services it while
 * polling so its events land in bobGot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using CommonComponent;
using ExitGames.Client.Photon;
using Photon.Realtime;
using TMPro;
using Tests.FriendGraph;
using UnityEngine;
using UnityEngine.StandIn;
using Player = UnityEngine.StandIn.Player;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.ModelInteraction;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.UI;
using VRMeeting.Gizmo3D;
using VRMeeting.Menu;
using VRMeeting.SessionState;
using Xunit;
using Code = VRMeeting.Multiplayer.VRMeetingMultiplayerManager.MessageCode;

namespace Tests.Assets
{
    /// <summary>
    /// The 3D model pipeline (MD4-MD7, MD10-MD12, MD17, MN18): models opened as the tablet's content browser opens them,
    /// saved to the room, downloaded from the file host, loaded and placed; the model debug tools.
    /// A second member of the signed-in user's meeting room (acc-bob) keeps the room messages it gets.
    /// </summary>
    public class ModelTests : IClassFixture<FriendGraphBackend>
    {
        /// <summary>
        /// One client is shared by all tests for uploads and room queries.
        /// </summary>
        private static readonly HttpClient http = new HttpClient();
        private static readonly Vector3 CatPlace = new Vector3(1f, 0f, 2f);
        private readonly string backendUrl;
        /// <summary>
        /// A new room id for each test instance, so saved models never carry over between tests.
        /// </summary>
        private readonly string roomId = "room-" + Guid.NewGuid().ToString("N");
        private readonly List<string> logs = new List<string>();
        private readonly List<string> errors = new List<string>();
        /// <summary>
        /// The second room member's client; it only joins when JoinBob is called.
        /// </summary>
        private readonly LoadBalancingClient bob = new LoadBalancingClient { UserId = "acc-bob" };
        private readonly List<EventData> bobGot = new List<EventData>();
        /// <summary>
        /// Collects every Play3DModel bus event, including those the signed-in client gets for its
        /// own shares.
        /// </summary>
        private readonly List<VRMeetingMultiplayerPlay3DModelEvent> played = new List<VRMeetingMultiplayerPlay3DModelEvent>();

        public ModelTests(FriendGraphBackend backend)
        {
            backendUrl = backend.Url;
            BuildScene();
            // Both folders are deleted recursively, so download, clone and cache logs come only
            // from this test's own opens.
            foreach (string folder in new[] { "Models", "ModelsFromOthers" })
            {
                string path = Path.Combine(Application.persistentDataPath, folder);
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
        }

        private void BuildScene(string user = "alice", string room = "1001", string password = "1234")
        {
            // The bus's static handler table is cleared through reflection; otherwise listeners
            // from an earlier scene would still fire after the rebuild.
            Player.Reset();
            ((IDictionary)typeof(EventBus).GetField("eventTable", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            // Set before the scene is built, so its services talk to this fixture's backend.
            Host.Program.BackendUrl = backendUrl;
            Host.Program.BuildScene();
            // One step lets the new scene's objects start before the login commands run.
            Player.Step();
            // the signed-in session in a room of the test's own (the meeting room it opens too), so that the room's content is
            // only what the test adds
            EventBus.StartListeningEvent<StateToChangeEvent>(e =>
            {
                if ((int)States.LogIn == e.stateToTransit)
                {
                    VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId = roomId;
                }
            });
            foreach (string command in new[] { "type LoginMenu/UserName " + user, "type LoginMenu/RoomId " + room, "type LoginMenu/Password " + password, "click LoginMenu/Login" })
            {
                // Each command's output goes to a throwaway StringWriter.
                Player.Command(command, new StringWriter());
            }
            // Sign-in counts as done once the login menu is inactive in the hierarchy, within 10
            // s.
            Assert.True(Player.RunUntil(() => !Find("LoginMenu").activeInHierarchy, 10f), "not signed in");
            // Added after sign-in, so the logs list starts with messages logged after login.
            Application.logMessageReceived += (message, stackTrace, type) => logs.Add(message);
            EventBus.StartListeningEvent<FileRequestErrorEvent>(e => errors.Add(e.msg));
            EventBus.StartListeningEvent<VRMeetingMultiplayerPlay3DModelEvent>(played.Add);
            Player.Step();
        }

        /// <summary>Bob joins the meeting room that the sign-in joined.</summary>
        private void JoinBob()
        {
            // The handler is added before joining, so no event received after the join is missed.
            bob.EventReceived += bobGot.Add;
            // The room name is this test's room id, so the second client joins the signed-in
            // user's room.
            bob.OpJoinOrCreateRoom(new EnterRoomParams { RoomName = roomId });
        }

        private void Until(Func<bool> condition)
        {
            Assert.True(Player.RunUntil(() =>
            {
                // Service sends the second client's outgoing traffic and dispatches what it has
                // received; without it bobGot would not fill.
                bob.Service();
                return condition();
            }, 10f), "timed out");
        }

        private static void Click(string path) => Player.Command("click " + path, new StringWriter());

        /// <summary>
        /// Returns null when nothing is found at the path.
        /// </summary>
        private static GameObject Find(string path) => Player.FindPath(path)?.gameObject;

        private static GameObject WaitFor(string path)
        {
            // Waits up to 20 s, which allows for downloads and loads.
            Assert.True(Player.RunUntil(() => Find(path) != null, 20f), "no " + path);
            return Find(path);
        }

        private JsonArray RoomModels()
        {
            string body = "{\"roomId\":\"" + roomId + "\",\"token\":\"" + VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token + "\"}";
            // Same query as in the interaction tests: post room id and token, then parse the
            // nested data string.
            string answer = http.PostAsync(backendUrl + "/webservice/content-room", new StringContent(body, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
            return JsonNode.Parse((string)JsonNode.Parse(answer)["data"])["models"].AsArray();
        }

        /// <summary>
        /// Sums the index count divided by 3 over all meshes; for example, a cube's 36 indices give
        /// 12 triangles.
        /// </summary>
        private static int Triangles(GameObject model) => model.GetComponentsInChildren<MeshFilter>().Sum(f => f.sharedMesh.triangles.Length / 3);

        /// <summary>
        /// The viewing device's private shared-model dictionary, read through reflection; the tests
        /// index it by the record id.
        /// </summary>
        private static IDictionary SharedModels => (IDictionary)typeof(ModelViewingDevice).GetField("sharedModels", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ModelViewingDevice.instance);

        private void Upload(string name, byte[] data)
        {
            // The upload must succeed, or the test fails before opening the file.
            Assert.True(http.PutAsync(backendUrl + "/files/uploads/" + name, new ByteArrayContent(data)).Result.IsSuccessStatusCode);
        }

        /// <summary>Opens a model of the file host's folder (the polygon-stream sample by its record) as the tablet's content browser does.</summary>
        internal static void Open(string name, Vector3 position, string folder = Host.Program.ModelFolder)
        {
            // Only the name "sample" goes to polygon streaming, with an empty folder; any other
            // name becomes a file-host URL such as BackendUrl/files/<folder>/Cat.zip.
            FileOpUiEvents.FileBlobInfoData blob = name == "sample"
                ? new FileOpUiEvents.FileBlobInfoData { polygonService = new FileOpUiEvents.PolygonServiceData { fileUrl = Host.Program.BackendUrl + "/webservice/polygon-streaming/sample" } }
                : new FileOpUiEvents.FileBlobInfoData { cdnServiceURL = Host.Program.BackendUrl + "/files/" + folder + "/" + name };
            EventBus.TriggerEvent(new Open3DModelFileEvent(name, name == "sample" ? string.Empty : folder, blob, position, 0L, null));
        }

        /// <summary>
        /// Uploaded files are opened from the uploads folder at the origin.
        /// </summary>
        private static void OpenUploaded(string name) => Open(name, Vector3.zero, "uploads");

        [Fact]
        public void MD10_AnOpenedModelIsSavedToTheRoomAndPlayedToAll()
        {
            // The second client joins before the model opens, so it can receive the Play3DModel
            // message.
            JoinBob();
            Open("Cat.zip", CatPlace);

            GameObject cat = WaitFor("Cat");
            JsonNode record = RoomModels().Single();
            // The record's data field is a JSON string holding the file name and the owner's id
            // and name.
            JsonNode state = JsonNode.Parse((string)record["data"]);
            Assert.Equal(("Cat.zip", "acc-alice", "Alice"), ((string)state["fileName"], (string)state["ownerId"], (string)state["ownerName"]));
            // the room's other member gets the message, and so does the sender (ALL), which reads the saved record back
            Until(() => bobGot.Any(e => e.Code == (byte)Code.Play3DModel) && played.Count == 1);
            // The played event carries the record id, the file name as fileId, and the sender's
            // id.
            Assert.Equal(((int)record["id"], "Cat.zip", "acc-alice"), (played[0].id, played[0].fileId, played[0].senderPlayerId));
            // The device holds exactly one shared model, stored under the record's id.
            Assert.Same(SharedModels[(int)record["id"]], SharedModels.Values.Cast<object>().Single());
            Assert.Equal(CatPlace, cat.transform.position);
            Assert.NotNull(cat.GetComponent<ModelControl>());

            // the saved model comes with the room to whoever enters it next
            BuildScene("bob");
            Assert.Equal(CatPlace, WaitFor("Cat").transform.position);
            Assert.Equal((int)record["id"], played.Last().id);
        }

        [Fact]
        public void MD10_InAContainerSpaceTheRoomOwnersModelIsMarkedAsTheRoomCreators()
        {
            // room 2002 is the building bld-hq, a container space, and Bob its owner
            BuildScene("bob", "2002", "abcd");
            List<NORVATECMakeModelIsRoomCreatorEvent> marked = new List<NORVATECMakeModelIsRoomCreatorEvent>();
            EventBus.StartListeningEvent<NORVATECMakeModelIsRoomCreatorEvent>(marked.Add);
            // The container flag is polled because it may be set only after sign-in.
            Assert.True(Player.RunUntil(() => VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isContainer, 10f), "not a container");

            Open("Cat.zip", CatPlace);
            WaitFor("Cat");
            Until(() => marked.Count == 1);
            // The mark names the room's record and sets isRoomCreator to true.
            Assert.Equal(((int)RoomModels().Single()["id"], true), (marked[0].id, marked[0].isRoomCreator));
        }

        [Fact]
        public void MD11_TheDownloadLandsInTheOwnersFolderWithItsMetadata_AndIsReusedByAClone_ThePool_AndTheDiskCache()
        {
            Open("Cat.zip", CatPlace);
            GameObject first = WaitFor("Cat");
            string landed = Path.Combine(Application.persistentDataPath, "Models", "Cat.zip");
            Assert.True(File.Exists(landed));
            // The .meta file next to the download records in JSON that it completed.
            Assert.Contains("\"isDownloadComplete\":true", File.ReadAllText(landed + ".meta"));

            Open("Cat.zip", CatPlace);
            // A second open of the same file yields a second ModelControl, but only one download
            // starts; the second copy is cloned.
            Assert.True(Player.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ModelControl>().Length == 2, 10f));
            Assert.Single(logs, l => l.StartsWith("[ModelDownloader][StartDownload] goodToDownload"));
            Assert.Contains(logs, l => l.Contains("wait for clone"));

            // After unsharing, the object is only deactivated, and reopening reactivates that same
            // object from the pool.
            ModelViewingDevice.instance.UnShareModel(first, false);
            Assert.False(first.activeSelf);
            Open("Cat.zip", CatPlace);
            Assert.True(Player.RunUntil(() => first.activeSelf, 10f));
            Assert.Contains(logs, l => l.Contains("get from ModelPool"));

            // The rebuilt scene has a new pool, but BuildScene leaves the folders in place, so the
            // file is taken from disk.
            BuildScene();
            Open("Cat.zip", CatPlace);
            WaitFor("Cat");
            Assert.Contains(logs, l => l.Contains("get from hard disk cache"));
        }

        [Fact]
        public void MD11_APathOutsideTheModelFolderIsRefused_AndACancelWritesTheMetadata()
        {
            // A name with ../ that climbs out of the model folder gets exactly one error, "invalid
            // file path".
            EventBus.TriggerEvent(new Open3DModelFileEvent("../../outside.zip", Host.Program.ModelFolder, null, Vector3.zero, 0L, null));
            Assert.True(Player.RunUntil(() => errors.Count > 0, 10f));
            Assert.Equal("invalid file path", errors.Single());

            // 1024 zero bytes give a download to cancel once it has started.
            Upload("Big.zip", new byte[1024]);
            OpenUploaded("Big.zip");
            Assert.True(Player.RunUntil(() => logs.Any(l => l.Contains("goodToDownload")), 10f));
            ModelViewingDevice.SharedModel sharedModel = SharedModels.Values.Cast<ModelViewingDevice.SharedModel>().Single();
            sharedModel.downloader.Cancel();
            // One second of player time lets the cancel finish and the metadata be written.
            Player.Run(1f);
            string path = Path.Combine(Application.persistentDataPath, "Models", "Big.zip");
            Assert.Contains("\"isDownloadComplete\":false", File.ReadAllText(path + ".meta"));
            // After the cancel, neither a loading board nor a model object remains.
            Assert.Null(Find("ModelLoadingBoardMenu(Clone)"));
            Assert.Null(Find("Big"));
        }

        [Fact]
        public void MD12_TheModelLoadsThroughTriLib_AnAssetBundle_OrPolygonStreaming()
        {
            Open("Cat.zip", CatPlace);
            Open("Chair_windows.ab", new Vector3(-1f, 0f, 2f));
            Open("sample", new Vector3(0f, 0f, 3f));

            // Three files load through three loaders: the cat has 12 triangles, the chair bundle
            // has its Seat child at its place, and the stream model gets a child named "0" within
            // 30 s.
            Assert.Equal(12, Triangles(WaitFor("Cat")));
            GameObject chair = WaitFor("Chair");
            Assert.NotNull(chair.transform.Find("Seat"));
            Assert.Equal(new Vector3(-1f, 0f, 2f), chair.transform.position);
            GameObject stream = WaitFor("Model Parent/StreamModel(Clone)");
            Assert.True(Player.RunUntil(() => stream.transform.Find("0") != null, 30f));
            Assert.Empty(errors);

            // a file of the room that no loader reads does not open as a model from the tablet's content browser
            Click("VRSystem/CameraRig/RightController/AppMenuButton");
            Click("MainMenuDevice/MainMenu(Clone)/Buttons/FileBrowser/Button");
            FileBrowserController browser = WaitFor("MainMenuDevice/MainMenu(Clone)/MiddlePanel/FileBrowser(Clone)").GetComponent<FileBrowserController>();
            FieldInfo filesField = typeof(FileBrowserController).GetField("files", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True(Player.RunUntil(() => ((FileOpUiEvents.SingleFileData[])filesField.GetValue(browser)).Length > 0, 10f));
            // Welcome.html is opened from the browser's list by its index.
            browser.OpenFile(Array.FindIndex((FileOpUiEvents.SingleFileData[])filesField.GetValue(browser), f => f.name == "Welcome.html"));
            Player.Run(1f);
            // The record count stays at the three models, and no error is reported.
            Assert.Equal(3, RoomModels().Count);
            Assert.Empty(errors);
        }

        [Fact]
        public void MD12_ModelsThatDoNotLoadAreReportedByTheirErrorKey_AndTheirFileDeleted()
        {
            // A zip with no model, an OBJ with two vertices and no faces, and a bundle file that
            // is plain text.
            Upload("Empty.zip", Zip("readme.txt", "no model here"));
            Upload("Flat.zip", Zip("flat.obj", "v 0 0 0\nv 1 0 0\n"));
            Upload("Broken_windows.ab", Encoding.UTF8.GetBytes("not a bundle"));
            OpenUploaded("Empty.zip");
            OpenUploaded("Flat.zip");
            OpenUploaded("Broken_windows.ab");

            Assert.True(Player.RunUntil(() => errors.Count == 3, 20f));
            // Errors are sorted before comparing because the three loads finish in no fixed order;
            // which file gets which key is not checked.
            Assert.Equal(new[] { "STRING_LoadFailed", "STRING_LoadFailed", "STRING_NoModel" }, errors.OrderBy(e => e).ToArray());
            // The failed Flat.zip download is deleted from the Models folder.
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "Models", "Flat.zip")));
            Assert.Null(Find("ModelLoadingBoardMenu(Clone)"));
        }

        private static byte[] Zip(string entry, string text)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // The writer is disposed first, then the archive, which writes the central
                // directory; only after both does ToArray hold a complete zip.
                using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(stream, System.IO.Compression.ZipArchiveMode.Create))
                using (StreamWriter writer = new StreamWriter(zip.CreateEntry(entry).Open()))
                {
                    writer.Write(text);
                }
                return stream.ToArray();
            }
        }

        [Fact]
        public void MN18_CoOwnersGoToTheServerAndOthersAreAskedToRefresh_AndTheScaleToTheModel()
        {
            JoinBob();
            Open("Cat.zip", CatPlace);
            GameObject cat = WaitFor("Cat");
            ModelViewingDevice.SharedModel sharedModel = SharedModels.Values.Cast<ModelViewingDevice.SharedModel>().Single();
            // The co-owner is set only on the local metadata; the next call sends it to the
            // server.
            sharedModel.metadata.modelCoOwnerData.coOwnerIds = new[] { "acc-bob" };

            string answer = null;
            // The callback stores the server's answer; the test polls until it arrives.
            sharedModel.UpdateRequesterDataToServer(s => answer = s, null);
            Assert.True(Player.RunUntil(() => answer != null, 10f));
            Assert.Equal("acc-bob", (string)RoomModels().Single()["coOwnerIds"][0]);
            // The other members are asked to refresh.
            Until(() => bobGot.Any(e => e.Code == (byte)Code.AskToRefresh3DModelData));
            Assert.Equal(1, played.Count); // OTHERS: the sender does not read the models again

            // a member asked to refresh reads the room's records: here Bob asks the user's client
            bob.OpRaiseEvent((byte)Code.AskToRefresh3DModelData, null, new RaiseEventOptions { Receivers = ReceiverGroup.Others }, SendOptions.SendReliable);
            Until(() => played.Count == 2);
            Assert.Equal(new[] { "acc-bob" }, played[1].coOwnerIds);

            // SetInitScale applies directly to the model's local scale.
            sharedModel.SetInitScale(new Vector3(2f, 2f, 2f));
            Assert.Equal(new Vector3(2f, 2f, 2f), cat.transform.localScale);
        }

        [Fact]
        public void MD17_TheLoadingBoardTellsWhoRequestedTheModelAndTheProgress_ThenGoes()
        {
            Open("sample", new Vector3(0f, 0f, 3f));

            // Waits until the hint names the requester, then checks the exact two-line text.
            Assert.True(Player.RunUntil(() => Find("ModelLoadingBoardMenu(Clone)/Hint/Name")?.GetComponent<TMP_Text>().text.Contains("Alice") == true, 10f));
            GameObject board = Find("ModelLoadingBoardMenu(Clone)");
            Assert.Equal("Downloading... Loading 3D model...\nRequested... Alice", board.transform.Find("Hint/Name").GetComponent<TMP_Text>().text);
            Assert.True(board.transform.Find("LoadingAnim").gameObject.activeSelf);
            // The progress label reaches 100%.
            Assert.True(Player.RunUntil(() => board.transform.Find("LoadingText").GetComponent<TMP_Text>().text == "100%", 10f));
            // The board stands at the model's x and z, at MenuHeight.
            Assert.Equal(new Vector3(0f, ModelLoadingBoardMenuView.MenuHeight, 3f), board.transform.position);
            // A destroyed Unity object compares equal to null, so this waits for the board to be
            // destroyed, while the stream model stays.
            Assert.True(Player.RunUntil(() => board == null, 30f));
            Assert.NotNull(Find("Model Parent/StreamModel(Clone)"));
        }

        [Fact]
        public void MD17_TheBoardShowsWhetherThePlaceIsValidInItsColours()
        {
            // The prefab is instantiated directly, without any model load.
            ModelLoadingBoardMenuView view = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Menus/ModelLoadingBoardMenu")).GetComponent<ModelLoadingBoardMenuView>();
            TMP_Text name = view.transform.Find("Hint/Name").GetComponent<TMP_Text>();
            Color validText = name.color;

            view.SetInvalidPositionState();
            // In the invalid state the hint shows its message in white text on a red background.
            Assert.Equal(("The model cannot be placed here", Color.white, Color.red), (name.text, name.color, view.transform.Find("Hint").GetComponent<UnityEngine.UI.Image>().color));
            view.SetValidPositionState();
            // Setting the valid state restores the original text colour and shows the placeholder.
            Assert.Equal(validText, name.color);
            Assert.True(view.transform.Find("PlaceHolder").gameObject.activeSelf);
        }

        [Fact]
        public void MD4_TestDownloadModelOpensAndSharesItsModelsAsItsUser()
        {
            // The launcher opens the download test tool, whose GUI button downloads Cat.zip.
            Click("Canvas/Launcher/TestDownloadModel");
            WaitFor("TestDownloadModel/GUI/Download Cat.zip");
            Click("TestDownloadModel/GUI/Download Cat.zip");

            Assert.Equal(12, Triangles(WaitFor("Cat")));
            // The tool opens the model as its own user, so the profile id and the record's owner
            // name are that user's.
            Assert.Equal("0bb7a5a7-934a-47c9-8959-ce5624a41565", VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
            Assert.Equal("T.S.", (string)JsonNode.Parse((string)RoomModels().First()["data"])["ownerName"]);
        }

        [Fact]
        public void MD5_TestLoadAssetBoundleInstantiatesTheBundlesModel()
        {
            Click("Canvas/Launcher/TestLoadAssetBoundle");

            GameObject chair = WaitFor("Chair(Clone)");
            // The bundle's chair has exactly the children Seat and Back, in that order.
            Assert.Equal(new[] { "Seat", "Back" }, chair.transform.Cast<Transform>().Select(t => t.name).ToArray());
        }

        [Fact]
        public void MD6_TestLoadLocalModelLoadsACopyOfTheLocalModelAndDeletesTheCopy()
        {
            Click("Canvas/Launcher/TestLoadLocalModel");

            // The copy loads as "temp", and the loaded handler writes its log line.
            Assert.Equal(12, Triangles(WaitFor("temp")));
            Assert.Contains("[OnObjectLoadedHandle]", logs);
            // The temp.zip copy is gone from the file host's model folder afterwards.
            Assert.False(File.Exists(Path.Combine(Host.Program.RepositoryRoot(), "stubs", "Backend", "FileHost", "Files", Host.Program.ModelFolder, "temp.zip")));
        }

        [Fact]
        public void MD7_TestLoadModelListsTheRoomsModelsAndLoadsThemInTurn()
        {
            Click("Canvas/Launcher/TestLoadModel");
            WaitFor("TestLoadModel/GUI/Start Test");
            Click("TestLoadModel/GUI/Start Test");

            // The label reports each file's success in turn, Cat.zip first and then
            // Chair_windows.ab; the room holds two records afterwards.
            Assert.True(Player.RunUntil(() => Find("TestLoadModel/GUI/Label 10,10").GetComponent<UnityEngine.UI.Text>().text == "State: Success Cat.zip", 20f));
            Assert.True(Player.RunUntil(() => Find("TestLoadModel/GUI/Label 10,10").GetComponent<UnityEngine.UI.Text>().text == "State: Success Chair_windows.ab", 20f));
            Assert.Equal(2, RoomModels().Count);
        }
    }
}
