/*
 * Drives the sharing viewers in the tablet's middle panel, with acc-alice signed in as the local
 * user and acc-bob as a second room member whose received events go into bobGot. Each test gets
 * its own backend, created in the constructor and disposed after the scene. Tests open a viewer by
 * raising a file event on the EventBus and press its buttons by path. They then wait with Until
 * until bob has received the expected message code or the room properties change. Button condenses
 * a button into its state plus hint key, so availability can be compared as one string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using CommonComponent;
using ExitGames.Client.Photon;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Player = UnityEngine.StandIn.Player;
using Tests.FriendGraph;
using VRMeeting;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.LaserPen;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using Xunit;
using Code = VRMeeting.Multiplayer.VRMeetingMultiplayerManager.MessageCode;

namespace Tests.Assets
{
    /// <summary>
    /// The Genie sharing viewers, opened in the tablet's middle panel by the content browser's file events after the start's
    /// user (acc-alice) signs in to room 1001 over the backend stand-in; a second member (acc-bob) signs in to the same
    /// room, stands in the same in-process room and keeps what it gets.
    /// </summary>
    public class SharingTests : AssetsScene
    {
        /// <summary>
        /// Appended to a button's container path to reach the instantiated template.
        /// </summary>
        private const string Btn = "/ContentBtnTemplate(Clone)";
        private const string Panel = "MainMenuDevice/MainMenu(Clone)/MiddlePanel/";
        private readonly FriendGraphBackend backend;
        private readonly LoadBalancingClient bob;
        /// <summary>
        /// Holds every event bob receives, in arrival order; Got reads the latest event of a given
        /// code from it.
        /// </summary>
        private readonly List<EventData> bobGot = new List<EventData>();
        /// <summary>
        /// Needed for the presenter/set and presenter/clear posts, which act as bob.
        /// </summary>
        private readonly string bobToken;

        /// <summary>
        /// Creating a backend here, instead of taking a class fixture, gives each test a fresh
        /// backend.
        /// </summary>
        public SharingTests() : this(new FriendGraphBackend())
        {
        }

        private SharingTests(FriendGraphBackend backend) : base(backend)
        {
            this.backend = backend;
            Assert.True(SignIn("alice", "1001", "1234"));
            // Opens the app menu so the middle panel exists before any viewer is opened.
            Do("click VRSystem/CameraRig/RightController/AppMenuButton");
            // Bob's login response is JSON, and only its token is kept.
            bobToken = JsonUtility.FromJson<LoginOutputModel>(Post("login", "{\"userName\":\"bob\",\"roomId\":\"1001\",\"password\":\"1234\"}")).token;
            bob = Member("acc-bob", bobGot);
        }

        public override void Dispose()
        {
            // The scene is torn down before the backend it talks to.
            base.Dispose();
            backend.Dispose();
        }

        private void Until(Func<bool> condition)
        {
            // Passes bob along with the condition to the base scene's wait.
            Until(condition, bob);
        }

        private static void Click(string path)
        {
            StringWriter errors = new StringWriter();
            // Any error text from the command, such as a path that does not exist, fails the test
            // at this click.
            Player.Command("click " + path + "/Button", errors);
            Assert.Equal("", errors.ToString());
        }

        private object[] Got(Code code)
        {
            // Returns null when bob has received no event with this code; a later event of the
            // same code replaces an earlier one.
            return (object[])bobGot.LastOrDefault(e => e.Code == (byte)code)?.CustomData;
        }

        private object RoomState(string key)
        {
            object value;
            // TryGetValue leaves value null when the key is absent, so a missing property and a
            // null one both read as null.
            bob.CurrentRoom.CustomProperties.TryGetValue(key, out value);
            return value;
        }

        private static string Button(string path)
        {
            GameObject btn = Player.FindPath(path).gameObject;
            // For example "Disabled STRING_BtnHint_PrevPage" is a greyed-out previous-page button.
            return btn.GetComponent<VRMeetingButtonController>().BtnState + " " + btn.GetComponent<GenieButtonMenuView>().HintKey;
        }

        private void OpenPdf()
        {
            EventBus.TriggerEvent(new OpenPdfFileEvent("Report.pdf", "sharing/", null));
            // The node existence check comes first so Text is not read from a viewer that has not
            // been built yet; "1/3" means page one of three is showing.
            Until(() => Player.FindPath(Panel + "PdfViewer(Clone)/View/PageText") != null && Text(Panel + "PdfViewer(Clone)/View/PageText") == "1/3");
        }

        [Fact]
        public void RoomTellsOfOthersJoiningAndLeaving()
        {
            List<string> seen = new List<string>();
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(e => seen.Add("joined"));
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(e => seen.Add("left"));
            // Bob joined in the constructor, and the joined event is expected once the wait runs.
            Until(() => seen.Count == 1);
            Assert.Equal(2, VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.GetPlayerNumber());
            bob.OpLeaveRoom(false);
            Until(() => seen.Count == 2);
            Assert.Equal(new[] { "joined", "left" }, seen);
            Assert.Equal(1, VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.GetPlayerNumber());
        }

        [Fact]
        public void PdfPagesThenSharesThePageWithTheRoomUntilQuit()
        {
            const string view = Panel + "PdfViewer(Clone)/View/";
            OpenPdf();
            Assert.Equal("Disabled STRING_BtnHint_PrevPage", Button(view + "PrevPage" + Btn));
            Assert.Equal("Normal STRING_BtnHint_NextPage", Button(view + "NextPage" + Btn));
            // The first page's image has loaded when the screen texture is 160 wide.
            Assert.Equal(160, Player.FindPath(view + "DisplayScreen").GetComponent<Renderer>().material.mainTexture.width);

            Click(view + "NextPage" + Btn);
            Until(() => Text(view + "PageText") == "2/3");
            Assert.Equal("Normal STRING_BtnHint_PrevPage", Button(view + "PrevPage" + Btn));

            Click(view + "Share" + Btn);
            Until(() => Got(Code.SharePdf) != null);
            // Index 0 holds the file name, 2 the page number and 6 the URL of that page's image.
            object[] shared = Got(Code.SharePdf);
            Assert.Equal("Report.pdf", shared[0]);
            Assert.Equal(2, shared[2]);
            Assert.EndsWith("/files/sharing/Report.pdf.pages/2.png", (string)shared[6]);
            Assert.Equal("acc-alice", RoomState("presenter"));
            Assert.Equal("Normal STRING_BtnHint_Unshare", Button(view + "Share" + Btn));

            Click(view + "NextPage" + Btn);
            Until(() => Text(view + "PageText") == "3/3");
            // On the last page, NextPage is disabled.
            Assert.Equal("Disabled STRING_BtnHint_NextPage", Button(view + "NextPage" + Btn));

            // Quitting unshares: bob gets UnSharePdf, the presenter property is emptied and the
            // pdf property is removed.
            Application.Quit();
            Until(() => Got(Code.UnSharePdf) != null);
            Until(() => "" == (string)RoomState("presenter"));
            Assert.Null(RoomState("pdf"));
            // The post is retried until the backend accepts bob as presenter, which shows that
            // alice's claim was released there too.
            Until(() => Post("presenter/set", "{\"token\":\"" + bobToken + "\",\"Uid\":\"acc-bob\"}") == "OK");
        }

        [Fact]
        public void AnotherPresenterKeepsShareDisabledAndTheServiceRefusesASecond()
        {
            const string share = Panel + "PdfViewer(Clone)/View/Share" + Btn;
            OpenPdf();
            // Bob claims the presenter role at the service, so alice's share click is refused and
            // the button turns disabled without anything being sent.
            Assert.Equal("OK", Post("presenter/set", "{\"token\":\"" + bobToken + "\",\"Uid\":\"acc-bob\"}"));
            Click(share);
            Until(() => Button(share) == "Disabled STRING_BtnHint_Share");
            Assert.Null(Got(Code.SharePdf));

            bob.CurrentRoom.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { ["presenter"] = "acc-bob" });
            // Gives the room property change time to reach alice before bob releases the role.
            Player.Run(0.5f);
            Assert.Equal("OK", Post("presenter/clear", "{\"token\":\"" + bobToken + "\",\"Uid\":\"acc-bob\"}"));
            bob.CurrentRoom.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { ["presenter"] = "" });
            // Once both the service role and the room property are cleared, Share is enabled again
            // and works.
            Until(() => Button(share) == "Normal STRING_BtnHint_Share");
            Click(share);
            Until(() => Got(Code.SharePdf) != null);
        }

        [Fact]
        public void HostShareLockUnsharesAndKeepsShareDisabledUntilUnlocked()
        {
            const string share = Panel + "PdfViewer(Clone)/View/Share" + Btn;
            OpenPdf();
            Click(share);
            Until(() => Got(Code.SharePdf) != null);

            EventBus.TriggerEvent(new HostControlBeRequestedToLockShareEvent(true));
            // The lock unshares the PDF that was being shared.
            Until(() => Got(Code.UnSharePdf) != null);
            Assert.Equal("Disabled STRING_BtnHint_Share", Button(share));
            // A big-screen change to Waiting does not re-enable Share while the lock is on.
            EventBus.TriggerEvent(new VRMeeting.Events.RoomControl.BigScreenStateChangeEvent(VRMeeting.Events.RoomControl.BigScreenState.Waiting));
            Assert.Equal("Disabled STRING_BtnHint_Share", Button(share));

            EventBus.TriggerEvent(new HostControlBeRequestedToLockShareEvent(false));
            // Unlocking takes effect at once, with no wait needed.
            Assert.Equal("Normal STRING_BtnHint_Share", Button(share));
        }

        [Fact]
        public void PptSharesEachPageAsVideoAndUnsharesOnBack()
        {
            const string view = Panel + "PptViewer(Clone)/View/";
            EventBus.TriggerEvent(new OpenPptFileEvent("Deck.pptx", "sharing/"));
            Until(() => Player.FindPath(view + "PageText") != null && Text(view + "PageText") == "1/2");

            Click(view + "Share" + Btn);
            Until(() => Got(Code.SharePptHls) != null);
            // Index 2 is the page number and 3 is that page's HLS playlist URL.
            Assert.Equal(1, Got(Code.SharePptHls)[2]);
            Assert.EndsWith("/files/sharing/Deck.pptx.pages/1/master.m3u8", (string)Got(Code.SharePptHls)[3]);
            JalveVik.MovieTexture screen = ManagerComponent<JalveVik.MovieTextureManager>.Instance.Get(JalveVik.MovieTextureDefRestricted.BigScreen);
            Until(() => screen.GetState() == JalveVik.MovieTexture.State.Start && screen.HasMediaDecoderDisplayObj());
            // Each page plays as its own video: page 1 lasts 2000 and page 2 lasts 3000.
            Assert.Equal(2000f, screen.GetDuration());

            Click(view + "NextPage" + Btn);
            Until(() => Got(Code.ChangePptPageHls) != null);
            Assert.Equal(2, Got(Code.ChangePptPageHls)[2]);
            Until(() => screen.GetDuration() == 3000f);

            bool browserAsked = false;
            EventBus.StartListeningEvent<FileBrowserOpenCommandEvent>(e => browserAsked = true);
            // Back both unshares and asks for the file browser again.
            Click(view + "Back" + Btn);
            Until(() => Got(Code.UnSharePptHls) != null && browserAsked);
            Assert.Null(RoomState("ppt"));
            Assert.Equal("", RoomState("presenter"));
        }

        [Fact]
        public void MovieSharedByHlsUnsharesWhenItEndsAndByRtspWhenSet()
        {
            const string view = Panel + "MovieViewer(Clone)/View/";
            EventBus.TriggerEvent(new OpenMovieFileEvent("Intro.mp4", "sharing/"));
            Until(() => Player.FindPath(view + "Share" + Btn) != null);
            Assert.True(Player.FindPath(view + "Thumbnail").gameObject.activeSelf);

            Click(view + "Share" + Btn);
            Until(() => Got(Code.PlayMovieFileHls) != null);
            Assert.EndsWith("/files/sharing/Intro.mp4.hls/master.m3u8", (string)Got(Code.PlayMovieFileHls)[3]);
            // The thumbnail is hidden while the movie is shared, and no close has been sent yet.
            Assert.False(Player.FindPath(view + "Thumbnail").gameObject.activeSelf);
            Assert.Null(Got(Code.CloseMovieHls));

            // CloseMovieHls arrives without any click, when playback ends; the thumbnail and the
            // Share hint return.
            Until(() => Got(Code.CloseMovieHls) != null);
            Assert.True(Player.FindPath(view + "Thumbnail").gameObject.activeSelf);
            Assert.Equal("Normal STRING_BtnHint_Share", Button(view + "Share" + Btn));

            VRMeetingDebugManager.instance.UseRtspStreaming = true;
            Click(view + "Share" + Btn);
            Until(() => Got(Code.PlayMovieFileRtsp) != null);
            // The RTSP address is the backend's host and port followed by the folder and file
            // name.
            Assert.Equal("rtsp://" + new Uri(backend.Url).Authority + "/sharing/Intro.mp4", Got(Code.PlayMovieFileRtsp)[2]);
        }

        [Fact]
        public void PictureSharedUntilClosedByAnyMember()
        {
            const string view = Panel + "PicViewer(Clone)/View/";
            EventBus.TriggerEvent(new OpenPictureFileEvent("Photo.png", "sharing/",
                new FileOpUiEvents.FileBlobInfoData { cdnServiceURL = backend.Url + "/files/sharing/Photo.png" }));
            // The picture has loaded when the screen texture is 120 wide.
            Until(() => Player.FindPath(view + "DisplayScreen").GetComponent<Renderer>().material.mainTexture?.width == 120);

            Click(view + "Share" + Btn);
            Until(() => Got(Code.PlayPicFile) != null);
            Assert.Equal(new object[] { "Photo.png", "sharing/", backend.Url + "/files/sharing/Photo.png" }, Got(Code.PlayPicFile));
            Assert.NotNull(RoomState("pic"));

            // Closing from bob's side also resets alice's button; ReceiverGroup.All also delivers
            // the event back to bob.
            bob.OpRaiseEvent((byte)Code.ClosePic, new object[] { "Photo.png", "sharing/" }, new RaiseEventOptions { Receivers = ReceiverGroup.All }, SendOptions.SendReliable);
            Until(() => Button(view + "Share" + Btn) == "Normal STRING_BtnHint_Share");

            Click(view + "Share" + Btn);
            // This is the second PlayPicFile bob has received.
            Until(() => bobGot.Count(e => e.Code == (byte)Code.PlayPicFile) == 2);
            Click(view + "Share" + Btn);
            // Two ClosePic events in total: bob's own from above and alice's from this click.
            Until(() => bobGot.Count(e => e.Code == (byte)Code.ClosePic) == 2 && RoomState("pic") == null);
            Assert.Equal("Normal STRING_BtnHint_Share", Button(view + "Share" + Btn));
        }

        [Fact]
        public void MirroredCursorsFollowEachUserOnTheSharedScreenOnly()
        {
            const string view = Panel + "PdfViewer(Clone)/View";
            OpenPdf();
            EventBus.TriggerEvent(new MirrorLaserPenCursorEvent(true, null, new Vector2(0.75f, 0.5f), 7, "Bob"));
            // Before sharing, cursor events create no cursor.
            Assert.Null(Player.FindPath(view + "/MirrorCursor(Clone)"));

            Click(view + "/Share" + Btn);
            Until(() => Got(Code.SharePdf) != null);
            EventBus.TriggerEvent(new MirrorLaserPenCursorEvent(true, null, new Vector2(0.75f, 0.5f), 7, "Bob"));
            EventBus.TriggerEvent(new MirrorLaserPenCursorEvent(true, null, new Vector2(0f, 1f), 8, "Carol"));
            Transform screen = Player.FindPath(view + "/DisplayScreen");
            MirrorCursorController[] cursors = Player.FindPath(view).GetComponentsInChildren<MirrorCursorController>();
            Assert.Equal(new[] { "Bob", "Carol" }, cursors.Select(c => c.GetComponentInChildren<TMP_Text>().text));
            // The expected offsets follow (u - 0.5) × 1.6 across and (v - 0.5) × 0.9 up, just in
            // front of the screen. For example, (0.75, 0.5) gives 0.4 and 0, and (0, 1) gives -0.8
            // and 0.45.
            Assert.True((screen.position + new Vector3(0.4f, 0f, -0.01f) - cursors[0].transform.position).magnitude < 1e-4f);
            Assert.True((screen.position + new Vector3(-0.8f, 0.45f, -0.01f) - cursors[1].transform.position).magnitude < 1e-4f);

            EventBus.TriggerEvent(new MirrorLaserPenCursorEvent(false, null, Vector2.zero, 7, "Bob"));
            // Hiding a cursor deactivates it but keeps it in place.
            Assert.False(cursors[0].gameObject.activeSelf);
            EventBus.TriggerEvent(new DestroyMirrorCursorEvent(7));
            // Destruction shows up after a frame. Inactive cursors are counted too, so only
            // Carol's remains.
            Player.Step();
            Assert.Equal(new[] { "Carol" }, Player.FindPath(view).GetComponentsInChildren<MirrorCursorController>(true).Select(c => c.GetComponentInChildren<TMP_Text>().text));
        }
    }
}
