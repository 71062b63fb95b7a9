using System.Collections.Generic;
using BRARIBEXWebView;
using TMPro;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Events.UI;

namespace VRMeeting.NORVATEC.UI.ContentWindow
{
    /// <summary>
    /// A web page window (content type "web"): its web views as tabs (the window's own and the popups its pages open),
    /// the URL typed in the bookmark menu, bookmarks and a playlist of pages. A room member's published page comes
    /// as video through the window's receiver, refreshed when it shows nothing.
    /// </summary>
    public class NORVATECContentWindowWebPageMenuController : NORVATECContentWindowBaseController
    {
        [SerializeField]
        private NORVATECContentWindowWebPageActiveWebViewHandler activeWebViewHandler;
        [SerializeField]
        private NORVATECContentWindowWebPageMenuView menuView;
        [SerializeField]
        private WebView rootWebView;
        [SerializeField]
        private TMP_InputField urlInput;
        [SerializeField]
        private SyncImage.AgoraDecodeReceiver receiver;
        // How long the title shows which playlist page is opening.
        [SerializeField]
        private float playlistHintSeconds = 3f;

        private readonly List<string> playlist = new List<string>();

        private void Start()
        {
            activeWebViewHandler.SetRootWebView(rootWebView);
            activeWebViewHandler.AddWebViewTab(rootWebView, true);
            activeWebViewHandler.SetActiveWebViewTab(rootWebView);
            rootWebView.GetNewBrowserUISpawner().popupCreated += OnPopupCreated;
            urlInput.onEndEdit.AddListener(OnUrlInputEnd);
        }

        /// <summary>The window's page: its URL is the content's name.</summary>
        public override void SetupContent(FileOpUiEvents.SingleFileData inFileData, Texture inTexture)
        {
            base.SetupContent(inFileData, inTexture);
            rootWebView.LoadURL(inFileData.name);
        }

        public override void ApplyPublishedData(PublishedContentWindowData inData)
        {
            base.ApplyPublishedData(inData);
            activeWebViewHandler.SetIsPublish(true);
            if (inData.ownerId != VRMeetingDataManager.instance.UsersData.Me.Profile.Id && !receiver.IsResdy)
            {
                receiver.Join(inData.guid);
            }
        }

        /// <summary>Joins the published page's video again (it showed nothing).</summary>
        public void RefreshReceiver()
        {
            Debug.Log("[NORVATECContentWindowWebPageMenuController][RefreshReceiver] " + myPublishedContentWindowData.guid);
            receiver.Leave();
            receiver.Join(myPublishedContentWindowData.guid);
        }

        private void OnPopupCreated(WebView inPopup)
        {
            activeWebViewHandler.ResetZoomByWebView(inPopup);
            activeWebViewHandler.AddWebViewTab(inPopup, false);
            activeWebViewHandler.SetActiveWebViewTab(inPopup);
        }

        private void OnUrlInputEnd(string inUrl)
        {
            Debug.Log("[NORVATECContentWindowWebPageMenuController][OnUrlInputEnd] " + inUrl);
            activeWebViewHandler.GetActiveWebView().LoadURL(inUrl);
            statusBar.StatusBarView.GetComponent<NORVATECStatusBarForWebPageWindowView>().OnBookmarkMenuBtnClick();
        }

        public void OnBookmarkBtnClick()
        {
            string tempUrl = activeWebViewHandler.GetActiveWebView().CurrentSetUrl;
            if (!menuView.Bookmarks.Remove(tempUrl))
            {
                menuView.Bookmarks.Add(tempUrl);
            }
            menuView.UpdateBookmarkBtnStatus(tempUrl);
        }

        /// <summary>The active page joins the playlist (an item of the playlist menu).</summary>
        public void OnPlaylistBtnClick()
        {
            int tempIndex = playlist.Count;
            playlist.Add(activeWebViewHandler.GetActiveWebView().CurrentSetUrl);
            menuView.AddPlaylistItem(playlist[tempIndex], () => OnEachPlaylistClicked(tempIndex));
        }

        /// <summary>Opens the playlist's page; the title shows its place in the playlist for a while, then the page again.</summary>
        public void OnEachPlaylistClicked(int inIndex)
        {
            Debug.Log("[NORVATECContentWindowWebPageMenuController][OnEachPlaylistClicked] " + playlist[inIndex]);
            activeWebViewHandler.SetDisableUpdateUrlText(true);
            statusBar.StatusBarView.SetTitleText((inIndex + 1) + " / " + playlist.Count);
            activeWebViewHandler.GetActiveWebView().LoadURL(playlist[inIndex]);
            activeWebViewHandler.UpdateUrlTextByTime(playlistHintSeconds);
        }
    }
}
