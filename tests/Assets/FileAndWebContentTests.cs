/*
 * Exercises the file browser panel, its picture and PDF displayers, and the web page window
 * against a backend that each test creates for itself. Tests open the browser from the launcher
 * and wait for the file list. They then either click through the UI with the console's click
 * command or call a displayer's Show directly with hand-built file records. Files a test needs are
 * uploaded with HTTP PUT before a displayer asks for them. Events raised on the EventBus are
 * collected into lists to count opens, errors, titles and created windows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using CommonComponent;
using ExitGames.Client.Photon;
using Tests.FriendGraph;
using UnityEngine;
using UnityEngine.UI;
using Player = UnityEngine.StandIn.Player;
using VRMeeting;
using VRMeeting.Events.NORVATEC;
using VRMeeting.Events.NORVATEC.UI.ContentWindow;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.NORVATEC.UI.ContentWindow;
using VRMeeting.NORVATEC.UI.Panel;
using Xunit;

namespace Tests.Assets
{
    /// <summary>
    /// File and web content (NV12-NV15): the NORVATEC file browser panel lists the room's files, its picture
    /// and PDF displayers preview them and open them as content windows; web page windows with tabs, and a member's
    /// published web page refreshed while it shows nothing.
    /// </summary>
    public class FileAndWebContentTests : AssetsScene
    {
        private const string Win = "WebPageWindow/";
        /// <summary>
        /// The backend is kept so Dispose can release the one this instance made, because no class
        /// fixture shares it here.
        /// </summary>
        private readonly FriendGraphBackend backend;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own backend and signs
        /// in again.
        /// </summary>
        public FileAndWebContentTests() : this(new FriendGraphBackend())
        {
        }

        private FileAndWebContentTests(FriendGraphBackend backend) : base(backend)
        {
            this.backend = backend;
            Assert.True(SignIn("alice", "1001", "1234"));
        }

        public override void Dispose()
        {
            // The scene is torn down before the backend it talks to is disposed.
            base.Dispose();
            backend.Dispose();
        }

        private static void Click(string path)
        {
            // An empty reply from the console means the click was carried out; any other reply
            // fails the test and shows the reply in the difference.
            Assert.Equal("", Do("click " + path));
        }

        private static void OpenBrowser()
        {
            Click("Canvas/Launcher/FileBrowserPanel");
            // The list counts as loaded once the seeded Report.pdf entry is active, which the test
            // waits up to 10 s for.
            Assert.True(Player.RunUntil(() => IsActive("FileBrowser/FileList/Report.pdf"), 10f), "no file list");
        }

        private static FileOpUiEvents.SingleFileData File(string name, FileOpUiEvents.FileBlobInfoData blob = null)
        {
            // Every record is placed under the sharing/ folder, and its blob stays null unless one
            // is passed.
            return new FileOpUiEvents.SingleFileData { name = name, underFolder = "sharing/", blobData = blob };
        }

        [Fact]
        public void PictureChosenInTheBrowserPreviewsAndOpensAsAWindow()
        {
            List<FileType> opened = new List<FileType>();
            // Each opened file raises one telemetry request, so the list gains one entry per open.
            EventBus.StartListeningEvent<TelemetryOpenFileRequestEvent>(e => opened.Add(e.fileType));
            OpenBrowser();
            Click("FileBrowser/FileList/Photo.png");
            NORVATECFileDisplayerForPic pic = Find<NORVATECFileDisplayerForPic>("FileBrowser/PicDisplayer");
            Assert.True(Player.RunUntil(() => pic.ImgDownloaded, 10f), "not downloaded");
            Assert.Equal((120, 80), (pic.CurrentTexture.width, pic.CurrentTexture.height));
            // The downloaded picture is also written under persistentDataPath, in the temp folder,
            // by its file name.
            Assert.True(System.IO.File.Exists(Path.Combine(Application.persistentDataPath, "temp", "Photo.png")));
            Assert.False(IsActive("FileBrowser/PicDisplayer/OpenAs360"));

            Click("FileBrowser/PicDisplayer/Open");
            // One frame lets the browser close and the window take over before the checks run.
            Player.Step();
            Assert.False(IsActive("FileBrowser"));
            Texture shown = Find<RawImage>("PicWindow/Content").texture;
            // The window must hold its own texture, still 120 pixels wide, after the browser that
            // downloaded it is gone.
            Assert.True(shown != null && shown.width == 120, "the window lost its picture with the browser");
            Assert.Equal(new[] { FileType.Picture }, opened);

            // The seed's 360 picture is offered and opened as one.
            List<NORVATECCreatePicFileWindowEvent> windows = Record<NORVATECCreatePicFileWindowEvent>();
            OpenBrowser();
            Click("FileBrowser/FileList/Skyline360.png");
            // The 360 button and the download can finish in either order, so the test waits for
            // both together.
            Assert.True(Player.RunUntil(() => IsActive("FileBrowser/PicDisplayer/OpenAs360") && Find<NORVATECFileDisplayerForPic>("FileBrowser/PicDisplayer").ImgDownloaded, 10f), "no 360 picture");
            Click("FileBrowser/PicDisplayer/OpenAs360");
            // Single also checks that only one window event was raised; the 360 flag and the
            // seed's 256-pixel-wide texture travel in its data package.
            Assert.Equal((true, 256), (windows.Single().dataPackage.is360Mode, windows[0].dataPackage.texture.width));
        }

        [Fact]
        public void PictureOverFullHdIsScaledDownAndBadFilesReportAnError()
        {
            // A 3840 by 1000 texture encodes to a PNG that is wider than Full HD.
            Texture2D wide = new Texture2D(3840, 1000);
            using (HttpClient http = new HttpClient())
            {
                // The PUT must succeed before the displayer asks for the file, and .Result blocks
                // the test until it does.
                Assert.True(http.PutAsync(backend.Url + "/files/sharing/Wide.png", new ByteArrayContent(wide.EncodeToPNG())).Result.IsSuccessStatusCode);
            }
            List<string> errors = new List<string>();
            EventBus.StartListeningEvent<FileRequestErrorEvent>(e => errors.Add(e.msg));
            OpenBrowser();
            NORVATECFileDisplayerForPic pic = Find<NORVATECFileDisplayerForPic>("FileBrowser/PicDisplayer");
            pic.Show(File("Wide.png", new FileOpUiEvents.FileBlobInfoData { cdnServiceURL = backend.Url + "/files/sharing/Wide.png" }), null);
            Assert.True(Player.RunUntil(() => pic.ImgDownloaded, 10f), "not downloaded");
            // Scaling keeps the aspect ratio: 3840 is halved to 1920, so 1000 becomes 500.
            Assert.Equal((1920, 500), (pic.CurrentTexture.width, pic.CurrentTexture.height));

            // Without a blob URL the file comes from the web service by the session token; a name leaving the temp folder is refused.
            pic.Show(File("Missing.png"), null);
            Assert.True(Player.RunUntil(() => errors.Count == 1, 10f), "no error for a missing file");
            // The test does not wait here: the second error is already counted when Show returns,
            // and no file appears two folders up.
            pic.Show(File("../../Photo.png"), null);
            Assert.Equal(2, errors.Count);
            Assert.False(System.IO.File.Exists(Path.Combine(Application.persistentDataPath, "Photo.png")));
        }

        [Fact]
        public void PdfPreviewShowsItsThumbnailAndOpensAsAWindow()
        {
            OpenBrowser();
            Click("FileBrowser/FileList/Report.pdf");
            Image image = Find<Image>("FileBrowser/PdfDisplayer/Image");
            Assert.True(Player.RunUntil(() => image.sprite != null, 10f), "no thumbnail");
            // The sprite exists only after the thumbnail has arrived, which is why the test waits
            // for it first.
            Assert.Equal((160, 90), (image.sprite.texture.width, image.sprite.texture.height));

            Click("FileBrowser/PdfDisplayer/Open");
            // The window counts as ready once its status bar shows Report.pdf's total of 3 pages.
            Assert.True(Player.RunUntil(() => IsActive("PdfWindow") && Text("PdfWindow/StatusBar/PageInput/Total") == "3", 10f), "no PDF window");
            Assert.False(IsActive("FileBrowser"));
        }

        [Fact]
        public void PdfPagesComeFromTheServerOrTheirBlobUrlsAndTheCountFromThePdf()
        {
            OpenBrowser();
            NORVATECFileDisplayerForPdf pdf = Find<NORVATECFileDisplayerForPdf>("FileBrowser/PdfDisplayer");
            int done = 0;
            // Page 2 is requested; the done callback fires once the page is shown, and the log
            // line shows it came from the server's .pages/2.png path.
            pdf.Show(File("Report.pdf"), new NORVATECDisplayPdfParam(2, 0f, 0f, 1f, 1f), o => done++);
            Assert.True(Player.RunUntil(() => done == 1, 10f), "page not shown");
            Assert.Equal(3, pdf.TotalPageNum);
            Assert.True(Logged("[NORVATECFileDisplayerForPdf][OnOpenPdfPageIndexComplete] inStr: " + backend.Url + "/files/sharing/Report.pdf.pages/2.png"));

            FileOpUiEvents.FileBlobInfoData blob = new FileOpUiEvents.FileBlobInfoData
            {
                blobServiceURL = new[] { new FileOpUiEvents.BlobServiceUrlData { idx = 1, url = backend.Url + "/files/sharing/Photo.png" } }
            };
            // The blob gives a URL for index 1 that points at Photo.png, so a 120 by 80 texture
            // shows the blob URL was used.
            pdf.Show(File("Report.pdf", blob), null, o => done++);
            Assert.True(Player.RunUntil(() => done == 2, 10f), "blob page not shown");
            Assert.Equal((120, 80), (pdf.GetTexture().width, pdf.GetTexture().height));

            // A PDF of the user's own with no page images: each page is a blank picture of the page's size.
            UglyToad.PdfPig.Writer.PdfDocumentBuilder builder = new UglyToad.PdfPig.Writer.PdfDocumentBuilder();
            builder.AddPage(200, 100);
            builder.AddPage(300, 150);
            using (HttpClient http = new HttpClient())
            {
                Assert.True(http.PutAsync(backend.Url + "/files/sharing/Mine.pdf", new ByteArrayContent(builder.Build())).Result.IsSuccessStatusCode);
            }
            pdf.Show(File("Mine.pdf"), new NORVATECDisplayPdfParam(2, 0f, 0f, 1f, 1f), o => done++);
            Assert.True(Player.RunUntil(() => done == 3, 10f), "own PDF's page not shown");
            // Page 2 here is the second page, so its blank picture measures 300 by 150.
            Assert.Equal((300, 150), (pdf.GetTexture().width, pdf.GetTexture().height));
        }

        [Fact]
        public void OpenIsDisabledOnceThePrivateWindowsReachTheirLimit()
        {
            OpenBrowser();
            Click("FileBrowser/FileList/Report.pdf");
            NORVATECFileDisplayerForPdf pdf = Find<NORVATECFileDisplayerForPdf>("FileBrowser/PdfDisplayer");
            // Four opens leave Open enabled. The fifth disables it, and only the PDF limit is then
            // reported as reached, not the picture limit.
            for (int i = 0; i < 4; i++)
            {
                pdf.OnOpenBtnClick();
            }
            Assert.True(Find<InteractButton>("FileBrowser/PdfDisplayer/Open").IsEnable);
            pdf.OnOpenBtnClick();
            Assert.False(Find<InteractButton>("FileBrowser/PdfDisplayer/Open").IsEnable);
            Assert.True(VRMeetingNORVATECContentWindowNumManager.Instance.IsOverPrivatePdfNumberLimit());
            Assert.False(VRMeetingNORVATECContentWindowNumManager.Instance.IsOverPrivatePicNumberLimit());
        }

        [Fact]
        public void WebPageTabsZoomAndScroll()
        {
            Click("Canvas/Launcher/WebPage");
            // The title comes from the loaded welcome page, so this wait covers the page load.
            Assert.True(Player.RunUntil(() => Text(Win + "StatusBar/Title") == "Welcome to the meeting", 10f), "no title");
            Click(Win + "Zoom/ZoomIn");
            // One zoom-in step goes from 100.0 % to 115.0 %, and reset returns to 100.0 %.
            Assert.Equal("115.0 %", Text(Win + "StatusBar/ZoomText"));
            Click(Win + "Zoom/ResetZoom");
            Assert.Equal("100.0 %", Text(Win + "StatusBar/ZoomText"));

            // Three popups add three tabs and the last one becomes active; with that many tabs,
            // the move buttons can shift the strip.
            for (int i = 0; i < 3; i++)
            {
                Click("Canvas/Launcher/WebPagePopup");
            }
            Assert.True(IsActive(Win + "Tabs/Popup 3/Active"));
            Assert.False(IsActive(Win + "Tabs/WebView/Close"));
            RectTransform tabs = Find<RectTransform>(Win + "Tabs");
            Click(Win + "MoveTabs/Right");
            // The right button moves the strip to x = -277, and the left button brings it back to
            // 0.
            Assert.Equal(-277f, tabs.anchoredPosition3D.x);
            Click(Win + "MoveTabs/Left");
            Assert.Equal(0f, tabs.anchoredPosition3D.x);

            Click(Win + "Tabs/Popup 3/Close");
            // Closing takes effect after a frame; afterwards the move buttons hide and the first
            // tab is active again.
            Player.Step();
            Assert.False(IsActive(Win + "Tabs/Popup 3"));
            Assert.False(IsActive(Win + "MoveTabs"));
            Assert.True(IsActive(Win + "Tabs/WebView/Active"));
        }

        [Fact]
        public void WebPageTitleBookmarkPlaylistAndDesktopToggle()
        {
            List<string> titles = new List<string>();
            EventBus.StartListeningEvent<NORVATECWebPageTitleChangeInformMirrorEvent>(e => titles.Add(e.title));
            // The platform is set to Android so that the desktop and mobile view switch can be
            // offered.
            Application.platform = RuntimePlatform.Android;
            Click("Canvas/Launcher/WebPage");
            Assert.True(Player.RunUntil(() => titles.Count == 1, 10f), "no title event");
            Assert.Equal("Welcome to the meeting", titles[0]);

            // A mobile site ("m." host, here on this machine) offers the desktop view on a mobile platform.
            Click(Win + "StatusBar/BookmarkMenuBtn");
            // Opening the bookmark menu replaces the page title with the URL prompt text.
            Assert.Equal("Search or enter a URL", Text(Win + "StatusBar/Title"));
            Click(Win + "StatusBar/TitleUrlSwitch");
            // Building the URL from the backend's port lets the m. host reach the same local
            // server.
            string mobile = "http://m.localhost:" + new Uri(backend.Url).Port + "/files/web/Welcome.html";
            Do("type " + Win + "StatusBar/BookmarkMenu/UrlInput " + mobile);
            Assert.Equal(mobile, Text(Win + "StatusBar/Title"));
            Assert.True(IsActive(Win + "Menu/DesktopMobileView"));
            Click(Win + "Menu/Bookmark");
            Assert.True(IsActive(Win + "Menu/Bookmark/Bookmarked"));

            Click(Win + "Menu/Playlist");
            Click(Win + "Menu/PlaylistMenuBtn");
            Click(Win + "Menu/PlaylistMenu/Item 1");
            // Playing the one-item playlist puts its position, 1 / 1, in the title; 3.5 s later
            // the title shows the URL again.
            Assert.Equal("1 / 1", Text(Win + "StatusBar/Title"));
            Player.Run(3.5f);
            Assert.Equal(mobile, Text(Win + "StatusBar/Title"));
        }

        [Fact]
        public void MembersPublishedWebPageIsRefreshedWhileItShowsNothing()
        {
            const string refreshed = "[NORVATECContentWindowWebPageMenuController][RefreshReceiver] member-web";
            Click("Canvas/Launcher/WebPage");
            Click("Canvas/Launcher/MemberPublishesWebPage");
            // The refresh must be logged within 10 s of the member publishing.
            Assert.True(Player.RunUntil(() => Logged(refreshed), 10f), "not refreshed");
            Assert.Equal(1, Logs.FindAll(l => l.Contains("[RefreshReceiver]")).Count);

            // The published controller is the one whose IsPublished is true. Giving its decode
            // receiver's material a texture makes the window show something.
            NORVATECContentWindowWebPageMenuController member = Array.Find(UnityEngine.Object.FindObjectsOfType<NORVATECContentWindowWebPageMenuController>(), w => w.IsPublished);
            member.GetComponentInChildren<SyncImage.AgoraDecodeReceiver>().GetComponent<Renderer>().material.mainTexture = new Texture2D(4, 4);
            // No further refresh is logged in the next 6 s, so the count stays at one once the
            // window has a texture.
            Player.Run(6f);
            Assert.Equal(1, Logs.FindAll(l => l.Contains("[RefreshReceiver]")).Count);
        }
    }
}
