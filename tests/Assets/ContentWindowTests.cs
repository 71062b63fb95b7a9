/*
 * Exercises the NORVATEC content windows through a signed-in user and a second Photon client,
 * acc-bob, that joins the same room. Buttons are clicked by their scene path under the window's
 * status bar. What the room hears is read back from the events the second client received, picked
 * by message code. What Bob does is raised as room events from that client. Each test builds its
 * own backend from a seed edited in the constructor, and Dispose stops it after the base cleanup.
 * Until serves the second client on every frame; without that, its incoming events would never be
 * processed and Got would find nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using CommonComponent;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.StandIn;
using Player = UnityEngine.StandIn.Player;
using Tests.FriendGraph;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.NORVATEC;
using VRMeeting.Events.NORVATEC.UI;
using VRMeeting.Events.NORVATEC.UI.ContentWindow;
using VRMeeting.Events.UI;
using VRMeeting.Events.UserName;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.NORVATEC.UI;
using VRMeeting.NORVATEC.UI.ContentWindow;
using VRMeeting.NORVATECBigScreen;
using Xunit;
using Code = VRMeeting.Multiplayer.VRMeetingMultiplayerManager.MessageCode;

namespace Tests.Assets
{
    /// <summary>
    /// The content windows (NV1-NV11): picture and PDF windows opened by the stack-UI device on the file displayers'
    /// window events, their status bars' buttons clicked by path. Alice and Bob are on a paid plan in this test's seed
    /// (Carol stays unpaid); a second member (acc-bob) stands in the room beside the signed-in user and keeps what it gets.
    /// </summary>
    public class ContentWindowTests : AssetsScene
    {
        /// <summary>
        /// Bar prefixes end with a slash so child names append directly.
        /// </summary>
        private const string PdfBar = "PdfWindow/StatusBar/";
        private const string PicBar = "PicWindow/StatusBar/";
        /// <summary>
        /// Each test gets its own backend, built from an edited seed, instead of a class fixture;
        /// Dispose stops it.
        /// </summary>
        private readonly FriendGraphBackend backend;
        /// <summary>
        /// Set by Enter; the Until overload below serves it, so that overload is only usable after
        /// Enter.
        /// </summary>
        private LoadBalancingClient bob;
        /// <summary>
        /// Every event the second client received, in arrival order; tests clear it before an
        /// action whose answer reuses a code seen earlier.
        /// </summary>
        private readonly List<EventData> bobGot = new List<EventData>();

        /// <summary>
        /// The seed edit puts every login user except carol on the Business plan and gives
        /// acc-bob's avatar a snapshot at the shared photo, which NV5 expects as the co-owner's
        /// icon.
        /// </summary>
        public ContentWindowTests() : this(new FriendGraphBackend(seed =>
        {
            foreach (JsonNode user in seed["webService"]["login"]["users"].AsArray().Where(u => (string)u["userName"] != "carol"))
            {
                user["paidType"] = "Business";
            }
            seed["webService"]["avatars"].AsArray().Single(a => ((string)a["iri"]).EndsWith("/acc-bob"))["snapshotUrl"] = "sharing/Photo.png";
        }))
        {
        }

        /// <summary>
        /// The base constructor points the scene at the backend; the reference is kept here for
        /// Post and Dispose.
        /// </summary>
        private ContentWindowTests(FriendGraphBackend backend) : base(backend)
        {
            this.backend = backend;
        }

        public override void Dispose()
        {
            // Base cleanup runs first, while the backend is still up, because it ends the
            // signed-in account's session; the backend is stopped after it.
            base.Dispose();
            backend.Dispose();
        }

        /// <summary>Signs the user in; the second member joins the same room.</summary>
        private void Enter(string user = "alice", string room = "1001", string password = "1234")
        {
            // The user signs in first; the second client then joins the same room under the
            // nickname Bob.
            Assert.True(SignIn(user, room, password));
            bob = Member("acc-bob", bobGot, room, "Bob");
            // Serving the second client lets its join finish; the multiplayer manager then counts
            // two players.
            Until(() => VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.GetPlayerNumber() == 2);
        }

        private void Until(Func<bool> condition)
        {
            Until(condition, bob);
        }

        private static void Click(string path)
        {
            // Unlike Do, any text the command writes fails the test, so a click on a missing or
            // wrong path doesn't pass unnoticed.
            StringWriter errors = new StringWriter();
            Player.Command("click " + path, errors);
            Assert.Equal("", errors.ToString());
        }

        /// <summary>
        /// The newest event with the code, or null if none came yet; CustomData is cast to object[]
        /// because room messages carry an object array, as BobSends sends them.
        /// </summary>
        private object[] Got(Code code)
        {
            return (object[])bobGot.LastOrDefault(e => e.Code == (byte)code)?.CustomData;
        }

        private PublishedContentWindowData GotWindow()
        {
            // A publish message's first element is the window's data as JSON.
            return JsonUtility.FromJson<PublishedContentWindowData>((string)Got(Code.NORVATECPublishContentWindow)[0]);
        }

        private void BobSends(Code code, params object[] content)
        {
            // Default RaiseEventOptions send to the room's other members; sending reliable keeps
            // the message from being dropped.
            bob.OpRaiseEvent((byte)code, content, new RaiseEventOptions(), SendOptions.SendReliable);
        }

        private static bool Enabled(string path)
        {
            return Find<InteractButton>(path).IsEnable;
        }

        private static NORVATECContentWindowBaseController Window(string name)
        {
            return Find<NORVATECContentWindowBaseController>(name);
        }

        /// <summary>Opens the file host's PDF as its displayer's Open does, and waits for its pages.</summary>
        internal static void OpenPdf()
        {
            // The window opens from the sharing/ folder; Total reads 3 once Report.pdf's pages
            // have loaded, with a 10 s limit.
            EventBus.TriggerEvent(new NORVATECCreatePdfFileWindowEvent(Hand.RIGHT, null, new NORVATECPdfDataPackage(File("Report.pdf"))));
            Assert.True(Player.RunUntil(() => Text(PdfBar + "PageInput/Total") == "3", 10f), "no pages");
        }

        internal static void OpenPic()
        {
            // The picture gets a 4×4 texture directly, so one frame is enough and there is no load
            // to wait for.
            EventBus.TriggerEvent(new NORVATECCreatePicFileWindowEvent(Hand.RIGHT, null, new NORVATECPicDataPackage(File("Photo.png"), new Texture2D(4, 4), false)));
            Player.Step();
        }

        private static FileOpUiEvents.SingleFileData File(string name)
        {
            return new FileOpUiEvents.SingleFileData { name = name, underFolder = "sharing/" };
        }

        private void Publish(string bar)
        {
            // The test waits until the room has the publish message, not only the button state.
            Click(bar + "ControlBar/Publish");
            Until(() => Got(Code.NORVATECPublishContentWindow) != null);
        }

        /// <summary>A window Bob published, as his room message gives it.</summary>
        private void BobPublishes(string contentType, string filename, bool byRoomCreator = false)
        {
            // The guid is "bob-" plus the content type, so later messages can name the window as
            // bob-pic; posX 1 places it at (1, 0, 0).
            PublishedContentWindowData data = new PublishedContentWindowData
            {
                guid = "bob-" + contentType, ownerId = "acc-bob", ownerName = "Bob", contentType = contentType, filename = filename,
                underFolder = "sharing/", posX = 1f, isPublishedByRoomCreator = byRoomCreator
            };
            BobSends(Code.NORVATECPublishContentWindow, JsonUtility.ToJson(data));
            // The window's name comes from the content type with a capital first letter: "pic"
            // gives PicWindow, "mov" gives MovWindow.
            Until(() => Player.FindPath(char.ToUpper(contentType[0]) + contentType.Substring(1) + "Window") != null);
        }

        /// <summary>Bob, the window's owner, answers Alice's request: she is the co-owner (his window sent again).</summary>
        private void BobMakesAliceCoOwner(string window)
        {
            // A JSON round trip copies the window's current data, so the local object stays
            // unchanged until the message comes back. The copy, with alice as co-owner, is
            // republished, which is how an owner's acceptance reaches the requester.
            PublishedContentWindowData accepted = JsonUtility.FromJson<PublishedContentWindowData>(JsonUtility.ToJson(Window(window).MyPublishedContentWindowData));
            accepted.coOwnerIds = "acc-alice";
            BobSends(Code.NORVATECPublishContentWindow, JsonUtility.ToJson(accepted));
        }

        private string Post(string route, string json)
        {
            using (HttpClient http = new HttpClient())
            {
                // Posts straight to this test's backend and returns the answer's body whatever its
                // status.
                return http.PostAsync(backend.Url + "/webservice/" + route, new StringContent(json, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
            }
        }

        [Fact]
        public void NV1_PublishingSwapsTheButtonsColorsTheBarAndTellsTheRoom()
        {
            Enter();
            OpenPdf();
            // Before publishing, the owner label says only the user can see the window, and only
            // Publish shows.
            Assert.Equal("Only you can see this window", Text(PdfBar + "OwnerNameBg/OwnerName"));
            Assert.Equal((true, false), (IsActive(PdfBar + "ControlBar/Publish"), IsActive(PdfBar + "ControlBar/UnPublish")));

            Publish(PdfBar);
            PublishedContentWindowData sent = GotWindow();
            Assert.Equal(("acc-alice", "Alice", "pdf", "Report.pdf"), (sent.ownerId, sent.ownerName, sent.contentType, sent.filename));
            // The room gets the same guid that the window keeps in its own data.
            Assert.Equal(sent.guid, Window("PdfWindow").MyPublishedContentWindowData.guid);
            Assert.Equal((false, true), (IsActive(PdfBar + "ControlBar/Publish"), IsActive(PdfBar + "ControlBar/UnPublish")));
            Assert.Equal("Shared by Alice", Text(PdfBar + "OwnerNameBg/OwnerName"));
            // Publishing colors the upper bar 0, 180, 225 (of 255); unpublishing below returns it
            // to 54, 60, 67.
            Assert.Equal(new Color(0f, 180f / 255f, 225f / 255f), Find<MeshRenderer>(PdfBar + "UpperBar").material.GetColor("_BarColor"));

            // A rename of the signed-in user updates the shared label at once.
            EventBus.TriggerEvent(new UpdateUserNameEvent("Alicia"));
            Assert.Equal("Shared by Alicia", Text(PdfBar + "OwnerNameBg/OwnerName"));
            // The language test object switches the labels to Traditional Chinese; both the owner
            // label and the UnPublish hint follow.
            Do("click TestChangeLanguage/GUI/繁體中文");
            Assert.Equal(("由 Alicia 分享", "設為私人"), (Text(PdfBar + "OwnerNameBg/OwnerName"), Text(PdfBar + "ControlBar/UnPublish/Hint")));

            Click(PdfBar + "ControlBar/UnPublish");
            Until(() => Got(Code.NORVATECUnpublishContentWindow) != null);
            // The unpublish message carries only the guid.
            Assert.Equal(sent.guid, Got(Code.NORVATECUnpublishContentWindow)[0]);
            Assert.Equal((true, false), (IsActive(PdfBar + "ControlBar/Publish"), IsActive(PdfBar + "ControlBar/UnPublish")));
            Assert.Equal("只有您能看到此視窗", Text(PdfBar + "OwnerNameBg/OwnerName"));
            Assert.Equal(new Color(54f / 255f, 60f / 255f, 67f / 255f), Find<MeshRenderer>(PdfBar + "UpperBar").material.GetColor("_BarColor"));
            // Once unpublished, the web service no longer knows the guid, so a lock request for it
            // fails with not found.
            Assert.Contains("ERROR_CONTENT_WINDOW_NOT_FOUND", Post("contentWindow/locked", "{\"guid\":\"" + sent.guid + "\",\"isLocked\":true}"));

            // Once the host locks her sharing, a window that comes after shows Publish locked.
            Click(PdfBar + "ControlBar/Close");
            // Recording starts before the request so the lock event isn't missed.
            List<HostControlBeRequestedToLockShareEvent> locks = Record<HostControlBeRequestedToLockShareEvent>();
            // The host locks alice's sharing in space spc-lobby through the web service. The
            // client learns of it only when told to refresh its host-control data, which Bob's
            // message does.
            Post("hostcontrol/individual/isLockShare", "{\"token\":\"spc-lobby\",\"slaveUserIds\":[\"acc-alice\"],\"isLock\":true,\"hostCode\":\"h1001\"}");
            BobSends(Code.AskToRefreshHostControlData);
            Until(() => locks.Count == 1);
            OpenPdf();
            // The new window shows Publish but disabled.
            Assert.Equal((true, false), (IsActive(PdfBar + "ControlBar/Publish"), Enabled(PdfBar + "ControlBar/Publish")));
        }

        [Fact]
        public void NV2_CastingPutsTheWindowOnTheChosenBigScreenAndTakesItOffAgain()
        {
            // Room 2002's scene has two big screens; the wait ends once the manager counts both.
            Assert.True(SignIn("bob", "2002", "abcd"));
            Assert.True(Player.RunUntil(() => VRMeetingNORVATECBigScreenManager.instance.GetBigScreenNumber() == 2, 10f));
            OpenPdf();
            // The position is kept to check that uncasting restores it.
            Vector3 before = Window("PdfWindow").transform.position;
            Click(PdfBar + "ControlBar/Cast");
            // The cast menu offers Cast on each screen and hides the bar's own Cast.
            Assert.Equal((true, true, false), (IsActive(PdfBar + "CastMenu/Screen0/Cast"), IsActive(PdfBar + "CastMenu/Screen1/Cast"), IsActive(PdfBar + "ControlBar/Cast")));

            Click(PdfBar + "CastMenu/Screen1/Cast");
            Transform slot = VRMeetingNORVATECBigScreenManager.instance.GetBigScreenSlotTransform(1);
            // Casting moves and scales the window onto slot 1 of the big screens.
            Assert.Equal((slot.position, slot.localScale), (Window("PdfWindow").transform.position, Window("PdfWindow").transform.localScale));
            Assert.True(IsActive(PdfBar + "CastMenu/Screen1/Uncast"));
            Assert.False(IsActive(PdfBar + "ControlBar/Scale"));
            // Casting also publishes the window, awaited here; Scale stays hidden both before and
            // after.
            Assert.True(Player.RunUntil(() => Window("PdfWindow").IsPublished, 10f), "not published");
            Assert.True(VRMeetingNORVATECBigScreenManager.instance.IsBigScreenSharing(1));
            Assert.False(IsActive(PdfBar + "ControlBar/Scale"));

            List<NORVATECContentWindowShareToBigScreenEvent> shared = new List<NORVATECContentWindowShareToBigScreenEvent>();
            EventBus.StartListeningEvent<NORVATECContentWindowShareToBigScreenEvent>(shared.Add);
            OpenPic();
            Click(PicBar + "ControlBar/Publish");
            Assert.True(Player.RunUntil(() => Window("PicWindow").IsPublished, 10f), "picture not published");
            // A published picture that isn't cast keeps its Scale button.
            Assert.True(IsActive(PicBar + "ControlBar/Scale"));
            Click(PicBar + "ControlBar/Cast");
            // Screen 1 already shows the PDF, so its Cast is disabled in the picture's menu.
            Assert.Equal((true, false), (Enabled(PicBar + "CastMenu/Screen0/Cast"), Enabled(PicBar + "CastMenu/Screen1/Cast")));
            Click(PicBar + "CastMenu/Screen0/Cast");
            // Exactly one share event was raised, for screen 0.
            Assert.Equal(0, shared.Single().screenIndex);
            // The PDF bar shows Cast with CloseCast hidden.
            Assert.Equal((true, false), (IsActive(PdfBar + "ControlBar/Cast"), IsActive(PdfBar + "ControlBar/CloseCast")));

            Click(PdfBar + "ControlBar/Cast");
            Click(PdfBar + "CastMenu/Screen1/Uncast");
            // Uncasting puts the window back where it was before casting and frees screen 1.
            Assert.Equal(before, Window("PdfWindow").transform.position);
            Assert.True(IsActive(PdfBar + "CastMenu/Screen1/Cast"));
            Assert.False(VRMeetingNORVATECBigScreenManager.instance.IsBigScreenSharing(1));
        }

        [Fact]
        public void NV3_ScaleAndPlaceOfAWindowKeptInItsDataAndSentToTheRoom()
        {
            Enter();
            OpenPdf();
            Publish(PdfBar);
            Click(PdfBar + "ControlBar/Scale");
            Click(PdfBar + "ScaleMenu/2X");
            Until(() => Got(Code.NORVATECChangeContentWindowScale) != null);
            // The scale message carries the guid first and the new scale second; the window's data
            // keeps scaleX at 2.
            Assert.Equal(new Vector3(2f, 2f, 2f), Got(Code.NORVATECChangeContentWindowScale)[1]);
            Assert.Equal(2f, Window("PdfWindow").MyPublishedContentWindowData.scaleX);
            // Choosing a scale closes the menu; reopening it marks 2X as selected.
            Assert.False(IsActive(PdfBar + "ScaleMenu"));
            Click(PdfBar + "ControlBar/Scale");
            Assert.Equal((true, false), (IsActive(PdfBar + "ScaleMenu/Selected2X"), IsActive(PdfBar + "ScaleMenu/Selected1X")));
            // Clicking the status bar itself sends a transform message, whose second element is
            // the window's position.
            Click("PdfWindow/StatusBar");
            Until(() => Got(Code.NORVATECChangeContentWindowTransform) != null);
            Assert.Equal(Window("PdfWindow").transform.position, Got(Code.NORVATECChangeContentWindowTransform)[1]);

            List<NORVATECOtherUserChangeUiScaleEvent> changed = new List<NORVATECOtherUserChangeUiScaleEvent>();
            EventBus.StartListeningEvent<NORVATECOtherUserChangeUiScaleEvent>(changed.Add);
            BobPublishes("pic", "Photo.png");
            // Bob's posX of 1 places his window at (1, 0, 0).
            Assert.Equal(new Vector3(1f, 0f, 0f), Window("PicWindow").transform.position);
            // Bob's scale message raises the other-user scale event and updates scaleX in the
            // window's data to 4.
            BobSends(Code.NORVATECChangeContentWindowScale, "bob-pic", new Vector3(4f, 4f, 4f));
            Until(() => changed.Count == 1);
            Assert.Equal(("bob-pic", new Vector3(4f, 4f, 4f)), (changed[0].guid, changed[0].localScale));
            Assert.Equal(4f, Window("PicWindow").MyPublishedContentWindowData.scaleX);
            // A transform message carries the guid, position, rotation and scale, in that order.
            BobSends(Code.NORVATECChangeContentWindowTransform, "bob-pic", new Vector3(0f, 2f, 0f), Quaternion.identity, Vector3.one);
            Until(() => Window("PicWindow").transform.position == new Vector3(0f, 2f, 0f));
            // Position (0, 2, 0) sets posY to 2, and the message's Vector3.one leaves localScale.x
            // at 1 even though scaleX was 4.
            Assert.Equal((2f, 1f), (Window("PicWindow").MyPublishedContentWindowData.posY, Window("PicWindow").transform.localScale.x));
        }

        [Fact]
        public void NV4_AMemberAsksTheOwnerForControlAndBecomesCoOwnerOrIsTurnedDown()
        {
            Enter();
            BobPublishes("pic", "Photo.png");
            // A viewer sees the requester bar's RequestControl, not the control bar.
            Assert.Equal((true, false), (IsActive(PicBar + "RequesterBar/RequestControl"), IsActive(PicBar + "ControlBar")));
            EventBus.TriggerEvent(new VRMeetingMultiplayerUpdateUserNameEvent("acc-bob", "Robert"));
            Assert.Equal("Shared by Robert", Text(PicBar + "OwnerNameBg/OwnerName"));
            Click(PicBar + "RequesterBar/RequestControl");
            Until(() => Got(Code.NORVATECRequestControlContentWindow) != null);
            // A request carries the guid, the owner's id and the requester's id.
            Assert.Equal(new object[] { "bob-pic", "acc-bob", "acc-alice" }, Got(Code.NORVATECRequestControlContentWindow));
            Assert.True(IsActive("PicWindow/WaitingRequestWindowControlUi(Clone)"));
            // A rejection with the same three values takes the waiting UI away and offers the
            // request again.
            BobSends(Code.NORVATECRejectRequestControlContentWindow, "bob-pic", "acc-bob", "acc-alice");
            Until(() => !IsActive("PicWindow/WaitingRequestWindowControlUi(Clone)"));
            Assert.True(IsActive(PicBar + "RequesterBar/RequestControl"));

            Click(PicBar + "RequesterBar/RequestControl");
            // Cancelling a pending request sends an unrequest.
            Click("PicWindow/WaitingRequestWindowControlUi(Clone)/Cancel");
            Until(() => Got(Code.NORVATECUnrequestControlContentWindow) != null);
            Click(PicBar + "RequesterBar/RequestControl");
            // Acceptance arrives as Bob's window republished with alice as co-owner, which hides
            // the waiting UI and the requester bar.
            BobMakesAliceCoOwner("PicWindow");
            Until(() => IsActive(PicBar + "ControlBar"));
            Assert.Equal((false, false, true), (IsActive("PicWindow/WaitingRequestWindowControlUi(Clone)"), IsActive(PicBar + "RequesterBar"), IsActive(PicBar + "ControlBar/UnRequestControl")));
            // Cleared so the next Got can only see the unrequest that follows.
            bobGot.Clear();
            Click(PicBar + "ControlBar/UnRequestControl");
            Until(() => Got(Code.NORVATECUnrequestControlContentWindow) != null);
            // Giving control back restores the requester bar and empties coOwnerIds.
            Assert.Equal((true, ""), (IsActive(PicBar + "RequesterBar"), Window("PicWindow").MyPublishedContentWindowData.coOwnerIds));

            OpenPdf();
            Publish(PdfBar);
            string guid = Window("PdfWindow").MyPublishedContentWindowData.guid;
            // Roles are reversed here: alice owns the PDF and Bob asks for it.
            BobSends(Code.NORVATECRequestControlContentWindow, guid, "acc-alice", "acc-bob");
            Until(() => IsActive("PdfWindow/RequestWindowControlUi(Clone)"));
            Assert.Equal("Bob", Text("PdfWindow/RequestWindowControlUi(Clone)/RequesterName"));
            Click("PdfWindow/RequestWindowControlUi(Clone)/Reject");
            Until(() => Got(Code.NORVATECRejectRequestControlContentWindow) != null);
            // The owner's rejection echoes the request's three values.
            Assert.Equal(new object[] { guid, "acc-alice", "acc-bob" }, Got(Code.NORVATECRejectRequestControlContentWindow));
            BobSends(Code.NORVATECRequestControlContentWindow, guid, "acc-alice", "acc-bob");
            Until(() => IsActive("PdfWindow/RequestWindowControlUi(Clone)"));
            // Cleared so the publish message found next is the one that acceptance sends.
            bobGot.Clear();
            Click("PdfWindow/RequestWindowControlUi(Clone)/Accept");
            Until(() => Got(Code.NORVATECPublishContentWindow) != null);
            // Accepting republishes the window with acc-bob as co-owner; Bob's later unrequest
            // republishes it with no co-owner.
            Assert.Equal("acc-bob", GotWindow().coOwnerIds);
            bobGot.Clear();
            BobSends(Code.NORVATECUnrequestControlContentWindow, guid, "acc-alice", "acc-bob");
            Until(() => Got(Code.NORVATECPublishContentWindow) != null);
            Assert.Equal("", GotWindow().coOwnerIds);
        }

        [Fact]
        public void NV5_CoOwnerIconNamesTheCoOwnerAndTakesTheCoOwnershipBack()
        {
            Enter();
            OpenPdf();
            Publish(PdfBar);
            string guid = Window("PdfWindow").MyPublishedContentWindowData.guid;
            // The co-owner icon shows only while there is a co-owner.
            Assert.False(IsActive(PdfBar + "CoOwnerIcon"));
            BobSends(Code.NORVATECRequestControlContentWindow, guid, "acc-alice", "acc-bob");
            Until(() => IsActive("PdfWindow/RequestWindowControlUi(Clone)"));
            Click("PdfWindow/RequestWindowControlUi(Clone)/Accept");
            // The hint names the co-owner as soon as the request is accepted; the avatar loads
            // afterward.
            Assert.Equal("Remove Bob as co-owner", Text(PdfBar + "CoOwnerIcon/Hint"));
            Until(() => IsActive(PdfBar + "CoOwnerIcon/Avatar"));
            Assert.False(IsActive(PdfBar + "CoOwnerIcon/DefaultAvatar"));
            // The avatar's texture is the very object the image manager holds for Bob's snapshot,
            // the photo URL set in the seed.
            Assert.Same(VRMeetingImageDownloadManager.instance.GetTexture(backend.Url + "/files/sharing/Photo.png"), Find<SpriteRenderer>(PdfBar + "CoOwnerIcon/Avatar").material.mainTexture);
            Do("click TestChangeLanguage/GUI/繁體中文");
            Assert.Equal("移除 Bob 的共同擁有者身分", Text(PdfBar + "CoOwnerIcon/Hint"));

            bobGot.Clear();
            // Clicking the icon takes the co-ownership back, republishing with no co-owner and
            // hiding the icon.
            Click(PdfBar + "CoOwnerIcon");
            Until(() => Got(Code.NORVATECPublishContentWindow) != null);
            Assert.Equal("", GotWindow().coOwnerIds);
            Assert.False(IsActive(PdfBar + "CoOwnerIcon"));
        }

        [Fact]
        public void NV6_LocksGoThroughTheWebServiceWhoseAnswerIsTheWindowsData()
        {
            Enter();
            OpenPdf();
            NORVATECContentWindowBaseController window = Window("PdfWindow");
            string error = null;
            // An unpublished window has no published data, so LockTransform fails at once with
            // that message.
            window.LockTransform(null, e => error = e);
            Assert.Equal("No myPublishedContentWindowData", error);

            Publish(PdfBar);
            bobGot.Clear();
            Click(PdfBar + "ControlBar/LockTransform");
            Until(() => Got(Code.NORVATECPublishContentWindow) != null);
            // The lock goes through the web service and comes back to the room as a republish with
            // isLockTransform set; the bar then swaps LockTransform for UnlockTransform.
            Assert.True(GotWindow().isLockTransform);
            Assert.Equal((true, false, true), (window.MyPublishedContentWindowData.isLockTransform, IsActive(PdfBar + "ControlBar/LockTransform"), IsActive(PdfBar + "ControlBar/UnlockTransform")));
            bobGot.Clear();
            // With its transform locked, a click on the bar sends no transform message; one frame
            // and one service call are enough for any message to have arrived.
            Click("PdfWindow/StatusBar");
            Player.Step();
            bob.Service();
            Assert.Null(Got(Code.NORVATECChangeContentWindowTransform));

            bool locked = false, flat = false;
            // Deco lock and flat go through the web service; each is awaited through its success
            // callback.
            window.SetDecoLocked(true, () => locked = true, null);
            Until(() => locked);
            window.SetFlat(true, () => flat = true, null);
            Until(() => flat);
            Assert.Equal((true, true), (window.MyPublishedContentWindowData.isLocked, window.MyPublishedContentWindowData.isFlat));
            // The web service answers lockTransform with the window data it keeps: isLocked and
            // isFlat still set, with the transform lock now off.
            PublishedContentWindowData kept = JsonUtility.FromJson<PublishedContentWindowData>(Post("contentWindow/lockTransform", "{\"guid\":\"" + window.MyPublishedContentWindowData.guid + "\",\"lockTransform\":false}"));
            Assert.Equal((true, true, false), (kept.isLocked, kept.isFlat, kept.isLockTransform));

            BobPublishes("pic", "Photo.png");
            // Bob's window reached alice only as a room message, so the web service has no record
            // of it and answers not found; its local data stays unlocked.
            Window("PicWindow").SetDecoLocked(true, null, e => error = e);
            Until(() => error == "ERROR_CONTENT_WINDOW_NOT_FOUND");
            Assert.False(Window("PicWindow").MyPublishedContentWindowData.isLocked);
        }

        [Fact]
        public void NV7_UnpaidPlanGetsUpsellButtonsLosesMirrorRequestAndPresenterButtonsAndTheShareLockHoldsPublishing()
        {
            // carol is the one user left unpaid by the seed.
            Enter("carol");
            OpenPic();
            // Upsell buttons replace Publish and Cast on the picture, and Mirror/Open and
            // RequestControl are absent.
            Assert.Equal((false, true, false, true), (IsActive(PicBar + "ControlBar/Publish"), IsActive(PicBar + "ControlBar/PublishUpSell"), IsActive(PicBar + "ControlBar/Cast"), IsActive(PicBar + "ControlBar/CastUpSell")));
            Assert.Null(Player.FindPath(PicBar + "ControlBar/Mirror/Open"));
            Assert.Null(Player.FindPath(PicBar + "RequesterBar/RequestControl"));
            OpenPdf();
            // Her PDF still shows Publish enabled, but there is no presentation button.
            Assert.Equal((true, true), (IsActive(PdfBar + "ControlBar/Publish"), Enabled(PdfBar + "ControlBar/Publish")));
            Assert.Null(Player.FindPath(PdfBar + "ControlBar/OpenPresentation"));
            // The share lock disables both Publish and Cast.
            EventBus.TriggerEvent(new HostControlBeRequestedToLockShareEvent(true));
            Assert.Equal((false, false), (Enabled(PdfBar + "ControlBar/Publish"), Enabled(PdfBar + "ControlBar/Cast")));
        }

        [Fact]
        public void NV7_PersonalRoomsHidePublishingAndCasting()
        {
            // Room 5005 is a personal room: publishing and casting hide, and scaling stays.
            Assert.True(SignIn("carol", "5005", "pers"));
            OpenPdf();
            Assert.Equal((false, false, true), (IsActive(PdfBar + "ControlBar/Publish"), IsActive(PdfBar + "ControlBar/Cast"), IsActive(PdfBar + "ControlBar/Scale")));
        }

        [Fact]
        public void NV7_PermanentRoomsKeepTheRoomCreatorsDocumentsFromRequests()
        {
            // Room 4004 is a permanent room.
            Enter("alice", "4004", "perm");
            // A window published by the room creator has no requester bar or title, its background
            // is disabled, and it shows no focus frame.
            BobPublishes("pdf", "Report.pdf", true);
            Assert.Equal((false, false, false, false), (IsActive(PdfBar + "RequesterBar"), IsActive(PdfBar + "Title"), Enabled("PdfWindow/Bg"), IsActive("PdfWindow/FocusFrame")));
            BobPublishes("pic", "Photo.png");
            // Another window in the same room keeps its request button until the share lock
            // disables it.
            Assert.Equal((true, true), (IsActive(PicBar + "RequesterBar"), Enabled(PicBar + "RequesterBar/RequestControl")));
            EventBus.TriggerEvent(new HostControlBeRequestedToLockShareEvent(true));
            Assert.False(Enabled(PicBar + "RequesterBar/RequestControl"));
        }

        [Fact]
        public void NV8_PdfBarTurnsPagesZoomsAndShowsTheOwnerOrTheViewerTheirs()
        {
            Enter();
            List<string> pages = new List<string>();
            // Page events are recorded from before opening, so the first one, 1 / 3, comes from
            // the open.
            EventBus.StartListeningEvent<NORVATECContentWindowChangePageEvent>(e => pages.Add(e.pageText));
            OpenPdf();
            Assert.Equal(("1", false, true), (Text(PdfBar + "PageInput/Page"), Enabled(PdfBar + "ControlBar/PrevPage"), Enabled(PdfBar + "ControlBar/NextPage")));
            Click(PdfBar + "ControlBar/NextPage");
            Click(PdfBar + "ControlBar/NextPage");
            // On page 3, NextPage is disabled and PrevPage is enabled.
            Assert.Equal(("3", true, false), (Text(PdfBar + "PageInput/Page"), Enabled(PdfBar + "ControlBar/PrevPage"), Enabled(PdfBar + "ControlBar/NextPage")));
            Assert.Equal(new[] { "1 / 3", "2 / 3", "3 / 3" }, pages);
            for (int i = 0; i < 4; i++)
            {
                Click(PdfBar + "ControlBar/ZoomIn");
            }
            // Four zoom-ins reach 200.0 %, where ZoomIn disables.
            Assert.Equal(("200.0 %", false, true), (Text(PdfBar + "ControlBar/ZoomValue"), Enabled(PdfBar + "ControlBar/ZoomIn"), Enabled(PdfBar + "ControlBar/ZoomOut")));
            Click(PdfBar + "ControlBar/OpenPresentation");
            Assert.Equal((false, true), (IsActive(PdfBar + "ControlBar/OpenPresentation"), IsActive(PdfBar + "ControlBar/ClosePresentation")));
            // The user's window is destroyed, with a frame to finish, so that the next PdfWindow
            // found is Bob's.
            UnityEngine.Object.Destroy(Window("PdfWindow").gameObject);
            Player.Step();

            BobPublishes("pdf", "Report.pdf");
            Assert.True(Player.RunUntil(() => Text(PdfBar + "PageText") == "1 / 3", 10f));
            // A viewer sees the page as text instead of the page input, and gets neither page
            // buttons nor the control bar.
            Assert.Equal((true, false, false, false), (IsActive(PdfBar + "PageText"), IsActive(PdfBar + "PageInput"), IsActive(PdfBar + "ControlBar/NextPage"), IsActive(PdfBar + "ControlBar")));
        }

        [Fact]
        public void NV9_MovieBarKeepsThePlayBarForViewersMirrorsTheSphereBarAndHoldsRequestsIn360Mode()
        {
            Enter();
            BobPublishes("mov", "Intro.mp4");
            const string bar = "MovWindow/StatusBar/";
            // A viewer of a movie keeps the play bar's Play button, with no Stop and no control
            // bar.
            Assert.Equal((true, true, false, false), (IsActive(bar + "RequesterBar"), IsActive(bar + "PlayBar/Play"), IsActive(bar + "PlayBar/Stop"), IsActive(bar + "ControlBar")));
            // The 360 sphere's control view names the owner the same way as the window's own bar.
            Assert.Equal("Shared by Bob", JalveVik.Video360SphereManager.Instance.ControlView.transform.Find("OwnerNameBg/OwnerName").GetComponent<TMPro.TMP_Text>().text);
            Assert.True(Enabled(bar + "RequesterBar/RequestControl"));

            NORVATECStatusBarForMovWindowView view = Find<NORVATECStatusBarForMovWindowView>("MovWindow/StatusBar");
            view.SetVideoIs360(true);
            // activeSelf is checked because Enter360 sits on the control bar, which is still
            // hidden for a viewer.
            Assert.True(Player.FindPath(bar + "ControlBar/Enter360").gameObject.activeSelf);
            // In 360 mode, control can't be requested.
            Assert.False(Enabled(bar + "RequesterBar/RequestControl"));
            BobMakesAliceCoOwner("MovWindow");
            Until(() => IsActive(bar + "ControlBar"));
            // As co-owner, alice gets the control bar and Stop, but UnRequestControl stays
            // disabled while the video is 360.
            Assert.Equal((true, true, false), (IsActive(bar + "PlayBar/Stop"), IsActive(bar + "ControlBar/UnRequestControl"), Enabled(bar + "ControlBar/UnRequestControl")));
        }

        [Fact]
        public void NV10_TheViewersBackOpensTheTabletsFileBrowser_TheFileBrowserPanelsBarHasItsTitle()
        {
            const string middle = "MainMenuDevice/MainMenu(Clone)/MiddlePanel/";
            // The PDF viewer's Back button inside the tablet's main menu.
            const string back = middle + "PdfViewer(Clone)/View/Back/ContentBtnTemplate(Clone)/Button";
            Enter();
            // The controller's app button opens the main menu before the PDF viewer is asked for.
            Do("click VRSystem/CameraRig/RightController/AppMenuButton");
            EventBus.TriggerEvent(new OpenPdfFileEvent("Report.pdf", "sharing/", null));
            Until(() => IsActive(back));
            Click(back);
            Until(() => IsActive(middle + "FileBrowser(Clone)"));
            // Back replaces the PDF viewer with the file browser in the same panel.
            Assert.False(IsActive(middle + "PdfViewer(Clone)"));
            // The launcher's panel opens the file browser as a window of its own, with a title and
            // a focus frame.
            Do("click Canvas/Launcher/FileBrowserPanel");
            Until(() => IsActive("FileBrowser"));
            Assert.Equal(("Files", true), (Text("FileBrowser/StatusBar/Title"), IsActive("FileBrowser/FocusFrame")));
            Do("click TestChangeLanguage/GUI/繁體中文");
            Assert.Equal("檔案", Text("FileBrowser/StatusBar/Title"));
        }

        [Fact]
        public void NV11_OpeningOrTouchingAWindowFocusesItAlone()
        {
            Enter();
            List<NORVATECUiStackObj> focused = new List<NORVATECUiStackObj>();
            // Each focus event is recorded, so the order of focus changes can be checked.
            EventBus.StartListeningEvent<NORVATECSetFocusUiEvent>(e => focused.Add(e.uiObj));
            OpenPdf();
            OpenPic();
            // The window opened last holds the focus frame alone.
            Assert.Equal((true, false), (IsActive("PicWindow/FocusFrame"), IsActive("PdfWindow/FocusFrame")));
            Click("PdfWindow/Bg");
            Assert.Equal((false, true), (IsActive("PicWindow/FocusFrame"), IsActive("PdfWindow/FocusFrame")));
            // Focus went to the PDF on opening, to the picture on opening, then back to the PDF
            // when its background was clicked.
            Assert.Equal(new NORVATECUiStackObj[] { Window("PdfWindow"), Window("PicWindow"), Window("PdfWindow") }, focused);
        }
    }
}
