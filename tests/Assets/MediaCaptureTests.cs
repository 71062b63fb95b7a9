/*
 * Exercises screen capture to notes, the speech-to-text note, the spectator camera, video
 * playback, the image cache, screen fades, compositor fades and prefab settings in the scene,
 * signed in where a test needs an account. The class keeps its own log list: the constructor
 * subscribes to Application.logMessageReceived, Dispose unsubscribes before the base teardown, and
 * Logged searches the list by prefix. Other room members are extra Photon clients made with
 * Member, and upload sizes are read from the backend over HTTP. Pixel checks decode PNG bytes with
 * SkiaSharp and compare them with colours made by the same formula that filled the source texture.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using ExitGames.Client.Photon;
using Photon.Realtime;
using System.Text;
using CommonComponent;
using SkiaSharp;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Valve.VR;
using VRMeeting;
using VRMeeting.DebugFunctions;
using VRMeeting.Events.Note;
using VRMeeting.Events.ScreenCapture;
using VRMeeting.Events.SpeechToText;
using VRMeeting.Events.UI;
using VRMeeting.Note;
using VRMeeting.ScreenCapture;
using Tests.FriendGraph;
using Xunit;
using Code = VRMeeting.Multiplayer.VRMeetingMultiplayerManager.MessageCode;
using Player = UnityEngine.StandIn.Player;

namespace Tests.Assets
{
    /// <summary>
    /// Media and capture (MS7-MS9, MS21-MS24) through the start's scene over the backend stand-in; captures and notes
    /// signed in, other members of the room as clients of the in-process Photon room.
    /// </summary>
    public class MediaCaptureTests : AssetsScene, IClassFixture<FriendGraphBackend>
    {
        /// <summary>
        /// Scene path of the tablet's main menu, present after the right controller's app menu
        /// button is clicked.
        /// </summary>
        private const string Tablet = "MainMenuDevice/MainMenu(Clone)";
        private readonly FriendGraphBackend backend;
        /// <summary>
        /// OnLog adds to this list and Logged reads it; both take the list's lock.
        /// </summary>
        private readonly List<string> logs = new List<string>();

        public MediaCaptureTests(FriendGraphBackend backend) : base(backend)
        {
            this.backend = backend;
            // The list holds only lines logged since this instance was built.
            Application.logMessageReceived += OnLog;
        }

        public override void Dispose()
        {
            // Removing the handler first keeps teardown logs and later tests out of this
            // instance's list.
            Application.logMessageReceived -= OnLog;
            base.Dispose();
        }

        private void OnLog(string message, string stackTrace, LogType type)
        {
            lock (logs) logs.Add(message);
        }

        private bool Logged(string start)
        {
            // Ordinal prefix match over every line seen so far, so a line from an earlier step of
            // the same test also matches.
            lock (logs) return logs.Any(l => l.StartsWith(start, StringComparison.Ordinal));
        }

        private long UploadedSize(string userId)
        {
            using HttpClient http = new HttpClient();
            // Posts the user id as JSON to the note size route and blocks on the reply; tests
            // compare the size before and after an upload.
            string body = http.PostAsync(backend.Url + "/webservice/note/uploaded-size",
                new StringContent("{\"UserId\":\"" + userId + "\"}", Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
            // JsonUtility reads the UploadedSize field of the reply.
            return JsonUtility.FromJson<GetUploadedSizeResponseData>(body).UploadedSize;
        }

        /// <summary>A render texture holding 4x2 known pixels: bottom row A B C D, top row E F G H.</summary>
        private static RenderTexture KnownCapture()
        {
            Texture2D source = new Texture2D(4, 2);
            // Four bytes per pixel for eight pixels: R, G, B and A of pixel i start at offset i*4,
            // with i 0 to 3 the bottom row as the summary states.
            byte[] pixels = new byte[4 * 2 * 4];
            for (int i = 0; i < 8; i++)
            {
                // Each channel is linear in i, so all eight pixels differ; pixel 0 is (10, 200, 0)
                // and pixel 7 is (150, 60, 49).
                pixels[i * 4] = (byte)(10 + i * 20);
                pixels[i * 4 + 1] = (byte)(200 - i * 20);
                pixels[i * 4 + 2] = (byte)(i * 7);
                pixels[i * 4 + 3] = 255;
            }
            // Copies the bytes into mip level 0 of the source texture.
            source.SetPixelData(pixels, 0);
            RenderTexture capture = new RenderTexture(4, 2, 24);
            // Blit copies the pixels into a render texture with a 24-bit depth buffer, the form
            // the capture event takes.
            Graphics.Blit(source, capture);
            return capture;
        }

        /// <summary>
        /// Colour of source pixel i, by the same formulas KnownCapture uses.
        /// </summary>
        private static SKColor Expected(int i) => new SKColor((byte)(10 + i * 20), (byte)(200 - i * 20), (byte)(i * 7), 255);

        [Fact]
        public void SelfieCaptureIsSavedAsAMirroredPngNoteAndUploaded()
        {
            Assert.True(SignIn("alice", "1001", "1234"));
            long before = UploadedSize("acc-alice");
            ScreenCaptureNoteSaveEvent saved = null;
            // Keeps the save event so its size and PNG bytes can be checked after upload.
            EventBus.StartListeningEvent<ScreenCaptureNoteSaveEvent>(e => saved = e);

            EventBus.TriggerEvent(new ScreenCaptureEvent(KnownCapture(), ScreenCaptureMode.SelfieMode));

            // Upload success marks the end of the save and upload chain.
            Assert.True(Player.RunUntil(() => Logged("[NoteUploadHelper][OnUploadSucceed]")));
            Assert.Equal(4, saved.width);
            Assert.Equal(2, saved.height);
            using SKBitmap png = SKBitmap.Decode(saved.pngData);
            // PNG rows run top down while i starts at the bottom row, and the selfie is mirrored
            // left to right; so PNG (0,0), top left, must hold pixel 7 (H), and (3,1), bottom
            // right, pixel 0 (A).
            Assert.Equal(new[] { 7, 6, 5, 4, 3, 2, 1, 0 }.Select(Expected), new[] { (0, 0), (1, 0), (2, 0), (3, 0), (0, 1), (1, 1), (2, 1), (3, 1) }.Select(p => png.GetPixel(p.Item1, p.Item2)));
            // The stored size must grow by exactly the PNG's byte length.
            Assert.Equal(before + saved.pngData.Length, UploadedSize("acc-alice"));
        }

        [Fact]
        public void CaptureOverThePlanLimitOpensTheDialogAndFailedQuotaQueriesGiveUpAfterFive()
        {
            // For this account the snapshot must open the storage limit dialog and raise no save.
            Assert.True(SignIn("bob", "1001", "1234"));
            int saves = 0;
            EventBus.StartListeningEvent<ScreenCaptureNoteSaveEvent>(e => saves++);

            Do("click Canvas/Launcher/Snapshot");
            Assert.True(Player.RunUntil(() => Player.FindPath("AddressBookWaitDialog(Clone)") != null));
            // The dialog text is compared with the localized string for the exceeded storage
            // limit.
            Assert.Equal(LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Message_exceed_storage_limitation_Lite"),
                Player.FindPath("AddressBookWaitDialog(Clone)/Message").GetComponent<TMP_Text>().text);
            Assert.Equal(0, saves);

            // With a null id the size query fails; the logs below show the retries reaching count
            // 4, the give-up line, and then an upload attempt that fails.
            VRMeetingDataManager.instance.UsersData.Me.Profile.Id = null; // a user the note storage does not know
            Do("click Canvas/Launcher/Snapshot");
            Assert.True(Player.RunUntil(() => Logged("[NoteUploadHelper][OnUploadFailed]")));
            Assert.True(Logged("[NoteDevice::OnGetUploadedSizeFailed] Retry count: 4"));
            Assert.True(Logged("[NoteDevice::OnGetUploadedSizeFailed] Give up! Directly try uploading."));
            // Only the second snapshot raised a save; the first stopped at the limit dialog.
            Assert.Equal(1, saves);
        }

        [Fact]
        public void NoteMenuEventsOpenAlignFollowAndCloseTheSpeechToTextNote()
        {
            Player.MicrophoneWav = Path.GetTempFileName();
            // espeak-ng writes the phrase in US English at 120 words per minute into the temporary
            // WAV the microphone reads.
            Process.Start("espeak-ng", new[] { "-v", "en-us", "-s", "120", "-w", Player.MicrophoneWav, "hello world" }).WaitForExit();
            Assert.True(SignIn("alice", "1001", "1234"));
            // Waits for the speech SDK to join the caption room, which follows the meeting room,
            // before the note is opened.
            Assert.True(Player.RunUntil(() => Logged("[BRARIBEX.Speech] joinRoom"))); // the captions' room, after the meeting room
            Do("click VRSystem/CameraRig/RightController/AppMenuButton");
            Transform tablet = Player.FindPath(Tablet);

            Do("click " + Tablet + "/Buttons/Note/Button");
            SpeechToTextNoteController note = NoteDevice.Instance.LayoutHandler.NoteController;
            Assert.True(note.gameObject.activeSelf);
            Assert.True(note.transform.Find("Private").GetComponent<Toggle>().isOn);
            Assert.Equal("acc-alice", note.OwnerId);
            // The note is expected 0.2 units along the tablet's negative local z, at scale 0.7 and
            // private by default.
            Vector3 onTablet = tablet.position + tablet.rotation * new Vector3(0f, 0f, -0.2f);
            Assert.True((onTablet - note.transform.position).magnitude < 1e-4f);
            Assert.Equal(new Vector3(0.7f, 0.7f, 0.7f), note.transform.localScale);

            // the microphone's words, recognized as for the user's own captions, fill the note while it records
            VRSystem.instance.CameraRigRoot.transform.position += new Vector3(0f, 0f, 2f);
            TMP_Text content = note.transform.Find("Content").GetComponent<TMP_Text>();
            Assert.True(Player.RunUntil(() => content.text.Contains("hello world"), 30f), "no recognized speech in the note");
            Assert.True((onTablet + new Vector3(0f, 0f, 2f) - note.transform.position).magnitude < 1e-4f);

            // the captions opened and closed while the note records keep running for the note
            Do("click Canvas/Launcher/ViewerControlBar", "click Canvas/ViewerInRoomControlBar/Bar/Tools", "click Canvas/ViewerInRoomControlBar/ToolsPanel/LiveCaption",
                "click Canvas/ViewerInRoomControlBar/ToolsPanel/LiveCaption");
            // Opening and closing captions while the note records must not stop the caption
            // pipeline the note listens to.
            Assert.False(Logged("CaptionManager, StopCaption"));

            string uid = note.Uid;
            Do("click Canvas/Launcher/CloseNote"); // closing stops the recording (NoteStopRecordingEvent), captions too
            string heard = content.text;
            // After closing, a new local speech event must leave the note's text unchanged.
            EventBus.TriggerEvent(new LocalSpeechToTextCaptureEvent("lost"));
            Assert.Equal(heard, content.text);
            Assert.True(Logged("CaptionManager, StopCaption"));
            Assert.False(note.gameObject.activeSelf);
            // The first click returns the menu to normal and the second opens the note again; the
            // same controller and Uid come back.
            Do("click " + Tablet + "/Buttons/Note/Button", "click " + Tablet + "/Buttons/Note/Button"); // back to normal, then clicked again
            Assert.Same(note, NoteDevice.Instance.LayoutHandler.NoteController);
            Assert.Equal(uid, note.Uid);
            Assert.True(note.gameObject.activeSelf);
        }

        [Fact]
        public void DebugCameraKeysToggleAndMoveTheSpectatorCameraShowItToTheRoomAndSaveAScreenshot()
        {
            Assert.True(SignIn("alice", "1001", "1234"));
            List<EventData> bobGot = new List<EventData>();
            // Member joins another client to the room; the events it receives go into bobGot once
            // bob.Service dispatches them.
            LoadBalancingClient bob = Member("acc-bob", bobGot);
            Camera spectator = Player.FindPath("ScreenCapturer/SpectatorCamera(Clone)").GetComponent<Camera>();
            bool? active = null;
            EventBus.StartListeningEvent<SpectatorCameraActiveEvent>(e => active = e.isActive);
            // Files present before the screenshot, so the new one is found by difference; empty if
            // the folder does not exist yet.
            string[] before = Directory.Exists("Screenshots") ? Directory.GetFiles("Screenshots") : new string[0];

            Do("key F5");
            // F5 turns the spectator camera on; the camera, the capturer and the HMD manager must
            // all agree, and the active event carries true.
            Assert.True(spectator.enabled && ScreenCapturer.IsSpectatorCameraEnabled && VRSystem.instance.HmdManager.IsSpectatorViewActive);
            Assert.True(active);
            Do("key UpArrow 1");
            // After the up-arrow key input the camera's z is expected at 1.2, to three decimal
            // places.
            Assert.Equal(1.2f, spectator.transform.position.z, 3);
            Do("key F7");
            bob.Service();
            // F7 broadcasts the camera pose; the ShowSpectatorCamera event's first item is the
            // position.
            object[] shown = (object[])bobGot.Single(e => e.Code == (byte)Code.ShowSpectatorCamera).CustomData;
            Assert.Equal(spectator.transform.position, shown[0]);
            Do("key F6");
            // F6 saves one screenshot named with eight date digits and six time digits, sized 1024
            // by 1024.
            string shot = Directory.GetFiles("Screenshots").Except(before).Single();
            try
            {
                Assert.Matches(@"screenshot_\d{8}_\d{6}\.png$", shot);
                using SKCodec codec = SKCodec.Create(shot);
                Assert.Equal(new SKSizeI(1024, 1024), codec.Info.Size);
            }
            finally
            {
                // Deleted even when a check fails, so no file is left in the folder.
                File.Delete(shot);
            }
            // F5 again turns the camera off, raises false and sends HideSpectatorCamera to the
            // room.
            Do("key F5");
            Assert.False(spectator.enabled);
            Assert.False(active);
            bob.Service();
            Assert.Contains(bobGot, e => e.Code == (byte)Code.HideSpectatorCamera);
        }

        [Fact]
        public void OtherPlayersSpectatorCamerasShowAsMarkersUntilHiddenOrGone()
        {
            Assert.True(SignIn("alice", "1001", "1234"));
            LoadBalancingClient bob = Member("acc-bob", new List<EventData>()), carol = Member("acc-carol", new List<EventData>());
            // Raises ShowSpectatorCamera as a member with position first and rotation second.
            void Show(LoadBalancingClient member, Vector3 position, Quaternion rotation) =>
                member.OpRaiseEvent((byte)Code.ShowSpectatorCamera, new object[] { position, rotation }, new RaiseEventOptions(), SendOptions.SendReliable);
            Show(bob, new Vector3(1f, 2f, 3f), Quaternion.identity);
            // A second show from the same member replaces the first: one marker per member, at the
            // latest pose.
            Show(bob, new Vector3(4f, 5f, 6f), Quaternion.Euler(0f, 90f, 0f));
            Show(carol, Vector3.zero, Quaternion.identity);
            Assert.True(Player.RunUntil(() => Player.FindPath("SpectatorCameraVis-acc-carol") != null));
            Transform bobMarker = Player.FindPath("SpectatorCameraVis-acc-bob");
            Assert.Equal(new Vector3(4f, 5f, 6f), bobMarker.position);
            Assert.Equal(90f, bobMarker.eulerAngles.y, 3);

            bob.OpRaiseEvent((byte)Code.HideSpectatorCamera, null, new RaiseEventOptions(), SendOptions.SendReliable);
            carol.OpLeaveRoom(false);
            // Hiding removes one member's marker and leaving the room removes the other's.
            Assert.True(Player.RunUntil(() => Player.FindPath("SpectatorCameraVis-acc-bob") == null && Player.FindPath("SpectatorCameraVis-acc-carol") == null));
        }

        [Fact]
        public void VideoWrapperPlaysTheSharedPageThroughAPlaylistSignedWithThePlaceholderKeyAndTellsWhenItEnds()
        {
            Assert.True(SignIn("alice", "1001", "1234"));
            Do("click VRSystem/CameraRig/RightController/AppMenuButton");
            List<IsBuferingEvent> buffering = Record<IsBuferingEvent>();
            // Opens the deck from the sharing folder; the content button of its first page starts
            // the video on the big screen.
            EventBus.TriggerEvent(new OpenPptFileEvent("Deck.pptx", "sharing/"));
            Assert.True(Player.RunUntil(() => IsActive(Tablet + "/MiddlePanel/PptViewer(Clone)/View/Share/ContentBtnTemplate(Clone)/Button")));
            Do("click " + Tablet + "/MiddlePanel/PptViewer(Clone)/View/Share/ContentBtnTemplate(Clone)/Button");
            JalveVik.MovieTexture screen = ManagerComponent<JalveVik.MovieTextureManager>.Instance.Get(JalveVik.MovieTextureDefRestricted.BigScreen);
            int ended = 0;
            screen.OnVideoEnded += (sender, args) => ended++;

            // Waits for playback and a buffering event; the single event reports not buffering
            // while the loading label reads Buffering...
            Assert.True(Player.RunUntil(() => screen.GetState() == JalveVik.MovieTexture.State.Start && buffering.Count > 0));
            Assert.False(Assert.Single(buffering).isBuffering);
            Assert.Equal("Buffering...", Text(Tablet + "/Loading/Text"));
            // The temporary playlist names one .ts segment whose URL carries a JWT; after the five
            // characters of ?jwt= come header, payload and signature.
            string segment = File.ReadAllLines(screen.GetTempM3U8Path()).Single(l => l.Contains(".ts"));
            string[] jwt = segment.Substring(segment.IndexOf("?jwt=") + 5).Split('.');
            Assert.StartsWith(backend.Url + "/files/sharing/Deck.pptx.pages/1/segment0.ts?jwt=", segment);
            using (System.Security.Cryptography.HMACSHA256 placeholder = new System.Security.Cryptography.HMACSHA256(Encoding.UTF8.GetBytes("YOUR_JWT_SIGNING_KEY")))
            {
                // Recomputes the signature as HMAC-SHA256 of header.payload, base64url without
                // padding, and compares it with the third part.
                Assert.Equal(Convert.ToBase64String(placeholder.ComputeHash(Encoding.ASCII.GetBytes(jwt[0] + "." + jwt[1]))).TrimEnd('=').Replace('+', '-').Replace('/', '_'), jwt[2]);
            }

            Assert.True(Player.RunUntil(() => ended > 0));
            Assert.Equal(JalveVik.MovieTexture.State.Ended, screen.GetState());
            // At the end the position is 2000 and the state is Ended.
            Assert.Equal(2000f, screen.GetCurrentPosition());
        }

        [Fact]
        public void ImageCacheDownloadsResizesAndKeepsPicturesAndReportsFailures()
        {
            using (SKBitmap picture = new SKBitmap(64, 32))
            {
                picture.Erase(new SKColor(200, 10, 20));
                using HttpClient http = new HttpClient();
                // Uploads a 64 by 32 PNG of one colour to the backend's file store.
                http.PutAsync(backend.Url + "/files/pictures/red.png", new ByteArrayContent(picture.Encode(SKEncodedImageFormat.Png, 100).ToArray())).Result.EnsureSuccessStatusCode();
            }
            string url = backend.Url + "/files/pictures/red.png";
            string missing = backend.Url + "/files/pictures/none.png";
            Texture2D downloaded = null;
            string failed = null;

            // Both downloads run at once; each callback writes a different marker, so a wrong
            // callback shows up in the assertions.
            VRMeetingImageDownloadManager.instance.DownloadImage(url, VRMeetingImageDownloadManager.ResizeLevel.Width_256, (u, t) => downloaded = t, u => failed = "wrong: " + u);
            VRMeetingImageDownloadManager.instance.DownloadImage(missing, VRMeetingImageDownloadManager.ResizeLevel.Width_512, (u, t) => failed = "downloaded", u => failed = u);

            Assert.True(Player.RunUntil(() => downloaded != null && failed != null));
            Assert.Equal(missing, failed);
            // Width_256 scales 64 by 32 to 256 by 128, keeping the 2:1 aspect.
            Assert.Equal((256, 128), (downloaded.width, downloaded.height));
            // The cache returns the same texture object for the good URL and nothing for the
            // failed one.
            Assert.Same(downloaded, VRMeetingImageDownloadManager.instance.GetTexture(url));
            Assert.Null(VRMeetingImageDownloadManager.instance.GetTexture(missing));
            using SKBitmap resized = SKBitmap.Decode(downloaded.EncodeToPNG());
            // The centre pixel keeps the uploaded colour after resizing.
            Assert.Equal(new SKColor(200, 10, 20), resized.GetPixel(128, 64));
        }

        [Fact]
        public void StartFadesInOnceTheRigIsBuiltAndTheLogoBoxShowsWhileALogoFadeLasts()
        {
            GameObject leftEye = VRSystem.instance.HmdManager.CameraEyeObjs[0];
            // Single(f => f) uses Unity's object truth test, so it picks the one fader that is not
            // destroyed.
            ScreenFader fader = leftEye.GetComponents<ScreenFader>().Single(f => f);
            Player.Run(0.5f);
            // Half a second in, alpha is about one half; at 1.1 seconds it is 0, and by 3.1
            // seconds the fader component is gone.
            Assert.InRange(fader.CurrentAlpha, 0.45f, 0.55f);
            Player.Run(0.6f);
            Assert.Equal(0f, fader.CurrentAlpha);
            Player.Run(2f);
            Assert.Empty(leftEye.GetComponents<ScreenFader>());

            // A fader started with showLogo shows the logo box until FadeFromTextureToScreen hides
            // it.
            VRMeetingScreenFaderManager.instance.AddScreenFader(leftEye, 0f, 1f, showLogo: true);
            GameObject logoBox = Player.FindPath("AssetsManagers/ScreenFaderLogoCubebox(Clone)").gameObject;
            Assert.True(logoBox.activeSelf);
            VRMeetingScreenFaderManager.instance.FadeFromTextureToScreen(leftEye);
            Assert.False(logoBox.activeSelf);
        }

        [Fact]
        public void CompositorFadesOutAndInOnlyWithAHeadset()
        {
            // In non-VR mode the launcher's compositor fade only logs fading in and the grid alpha
            // stays 0.
            Do("click Canvas/Launcher/CompositorFade");
            Assert.True(Logged("[Program][CompositorFade] faded in"));
            Assert.Equal(0f, OpenVR.Compositor.GetCurrentGridAlpha());

            // Clears the private non-VR flag by reflection so the controller acts as with a
            // headset.
            typeof(VRSystem).GetField("isNonVRMode", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(VRSystem.instance, false);
            VRSystem.instance.StartCoroutine(VRMeetingSteamVRCompositorController.instance.FadeOutToCompositor(0.5f));
            // Fade out over 0.5 seconds; after 0.6 seconds the loading overlay is visible, grid
            // alpha is 1 and rendering is paused while fading.
            Player.Run(0.6f);
            ulong overlay = 0;
            Assert.Equal(EVROverlayError.None, OpenVR.Overlay.FindOverlay(SteamVR_Overlay.key + ".loadingScreen", ref overlay));
            Assert.True(OpenVR.Overlay.IsOverlayVisible(overlay));
            Assert.Equal(1f, OpenVR.Compositor.GetCurrentGridAlpha());
            Assert.True(SteamVR_Render.pauseRendering && VRMeetingSteamVRCompositorController.instance.IsFading);

            VRSystem.instance.StartCoroutine(VRMeetingSteamVRCompositorController.instance.FadeInFromCompositor(1f));
            // Fade in over one second undoes each of these.
            Player.Run(1.1f);
            Assert.Equal(0f, OpenVR.Compositor.GetCurrentGridAlpha());
            Assert.False(OpenVR.Overlay.IsOverlayVisible(overlay));
            Assert.False(SteamVR_Render.pauseRendering || VRMeetingSteamVRCompositorController.instance.IsFading);
        }

        [Fact]
        public void PrefabSettingsLoadFromResourcesAndAsAddressableAsset()
        {
            Do("click Canvas/Launcher/PrefabSettings");

            // The launcher logs each prefab setting with its source; only the lobby's loads from
            // addressable assets.
            Assert.True(Logged("[Program][PrefabSettings] InitPrefab (FromResources): InitPrefabSettings"));
            Assert.True(Logged("[Program][PrefabSettings] CommonPrefab (FromResources): CommonPrefabSettings"));
            Assert.True(Logged("[Program][PrefabSettings] LobbyPrefab (FromAddressableAssets): LobbyPrefabSettings"));
            Assert.True(Logged("[Program][PrefabSettings] InMeetingPrefab (FromResources): InMeetingPrefabSettings"));
        }
    }
}
