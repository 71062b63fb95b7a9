/*
 * Tracks which of several embedded web views is shown in a content window and keeps one tab button
 * per added view in a shared tab row. It also mirrors the active view's URL, title and zoom into
 * the status bar and menu. Tabs are added and removed by view instance ID. SetActiveWebViewTab
 * moves the URL, title and zoom listeners from the old view to the new one, marks the matching
 * tab, and refreshes the zoom and URL text. One zoom value is shared by all views, changed both by
 * the zoom buttons and by the active view's zoom events.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.UI;
using SmartLocalization;
using VRMeeting.Events.NORVATEC;
using UnityEngine.Video;
using UnityEngine.Networking;
using CommonComponent;
using UnityEngine.EventSystems;
using BRARIBEXWebView;
using BRARIBEXViveSmartAvatar;
using TDC;
namespace VRMeeting.NORVATEC.UI.ContentWindow
{
    public class NORVATECContentWindowWebPageActiveWebViewHandler : MonoBehaviour
    {
        [SerializeField] private NORVATECContentWindowWebPageMenuView menuView;
        [SerializeField] private NORVATECStatusBarForWebPageWindowView statusBarWebPageCtrlView;
        [SerializeField] private GameObject tabRoot;
        [SerializeField] private GameObject tabPrefab;
        [SerializeField] private GameObject moveTabObjs;

        private WebView activeWebView;
        /// <summary>
        /// Baseline zoom. ZoomIn and ZoomOut step by 15% of it, and the zoom text shows the current
        /// zoom as a percentage of it, so 1.5 displays as 100.0%.
        /// </summary>
        private float defaultZoom = 1.5f;
        /// <summary>
        /// Not stored per view, so switching tabs applies the current value to the new view through
        /// ResetZoom(false).
        /// </summary>
        private float nowZoomValue;
        /// <summary>
        /// Kept in step with webViewTabs: AddWebViewTab appends to both, and RemoveWebViewTab
        /// removes from both, matching by the view's instance ID.
        /// </summary>
        private List<WebView> webViews;
        private List<NORVATECContentWebpageTabBtnController> webViewTabs;
        /// <summary>
        /// Raised by SetActiveWebViewTab with the new view unless the caller passes false.
        /// </summary>
        public EventHandler<WebView> OnAcitveTabChanged;

        /// <summary>
        /// Set only by SetRootWebView; GetLastPopupWebView starts its search from it.
        /// </summary>
        private WebView rootWebView;
        private RectTransform tabRect;

        /// <summary>
        /// While true, OnUrlChanged skips updating the desktop/mobile view button.
        /// </summary>
        private bool isPublished = false;

        /// <summary>
        /// While true, UpdateUrlText returns without touching the title, playlist or bookmark
        /// state; ShowPlaylistHintCoroutine clears it after its delay.
        /// </summary>
        private bool isDisableUpdateUrlText = false;

        /// <summary>
        /// Lets UpdateUrlTextByTime stop a pending delayed re-enable before starting another.
        /// </summary>
        private Coroutine showPlaylistHintCoroutine;

        private void Awake()
        {
            webViews = new List<WebView>();
            webViewTabs = new List<NORVATECContentWebpageTabBtnController>();
            if (Application.isMobilePlatform)
            {
                defaultZoom = 1.5f;
            }
            else
            {
                defaultZoom = 1.5f;
            }
            // Starting at the baseline makes the first zoom text read 100.0%.
            nowZoomValue = defaultZoom;

            tabRect = tabRoot.GetComponent<RectTransform>();

            // Subscribed in Awake and removed in OnDestroy, so this handler stays attached while
            // the object is disabled, unlike the settings listener added in OnEnable.
            statusBarWebPageCtrlView.OnBookmarkMenuEnableChanged += OnBookmarkMenuEnableChanged;
        }

        private void OnDestroy()
        {
            statusBarWebPageCtrlView.OnBookmarkMenuEnableChanged -= OnBookmarkMenuEnableChanged;
        }

        protected void Start()
        {
            UpdateUrlText();
        }
        protected void OnEnable()
        {
            EventBus.StartListeningEvent<NORVATECSettingsChangedEvent>(OnNORVATECSettingsChangedEvent);
        }

        protected void OnDisable()
        {
            EventBus.StopListeningEvent<NORVATECSettingsChangedEvent>(OnNORVATECSettingsChangedEvent);
        }

        protected virtual void OnNORVATECSettingsChangedEvent(NORVATECSettingsChangedEvent inEvent)
        {
            if (null != inEvent)
            {
                // Only a language change matters here, because UpdateUrlText may show a localized
                // search placeholder.
                if (SettingsItemId.Language == inEvent.settingItemId)
                {
                    UpdateUrlText();
                }
            }
        }
        public WebView GetActiveWebView()
        {
            return activeWebView;
        }

        /// <summary>
        /// Hides the tab row while the bookmark menu is open. UpdateUrlText then reads the bookmark
        /// button state from the menu itself to choose between the URL and the placeholder.
        /// </summary>
        private void OnBookmarkMenuEnableChanged(object sender, bool isBookmarkMenuEnable)
        {
            Debug.Log(String.Format("[NORVATECContentWindowWebPageActiveWebViewHandler][OnBookmarkMenuEnableChanged] isBookmarkMenuEnable: {0}", isBookmarkMenuEnable));
            ShowTitleBar(!isBookmarkMenuEnable);
            UpdateUrlText();
        }

        public void SetIsPublish(bool isPublished)
        {
            this.isPublished = isPublished;

        }

        public void ShowTitleBar(bool isShow)
        {
            tabRoot.SetActive(isShow);
        }

        /// <summary>
        /// A view gets at most one tab: a view whose instance ID is already listed is logged and
        /// ignored.
        /// </summary>
        public void AddWebViewTab(WebView nowWebView, bool isNoDestoryWebView)
        {
            // check webview is exist or not
            if(webViews.SingleOrDefault(x => x.GetInstanceID().Equals(nowWebView.GetInstanceID())) != null)
            {
                Debug.LogWarning("[NORVATECContentWindowWebPageActiveWebViewHandler][AddWebView] webview is already existed: " + nowWebView.CurrentSetUrl);
                return;
            }


            webViews.Add(nowWebView);
            Debug.Log(string.Format("[NORVATECContentWindowWebPageActiveWebViewHandler][AddWebView] webview tab add: {0} id:{1}", nowWebView.CurrentSetUrl, nowWebView.GetInstanceID()));
            // instantiate tab obj
            GameObject newTabObj = Instantiate(tabPrefab);
            NORVATECContentWebpageTabBtnController norvaTecContentWebpageTabBtnController = newTabObj.GetComponent<NORVATECContentWebpageTabBtnController>();
            // The tab gets this handler and the view, so it can report back and be found later
            // through GetWebViewId.
            norvaTecContentWebpageTabBtnController.Init(this, nowWebView, isNoDestoryWebView);
            webViewTabs.Add(norvaTecContentWebpageTabBtnController);
            // False keeps the tab's local layout values instead of preserving its world position
            // under the new parent.
            newTabObj.transform.SetParent(tabRoot.transform, false);

            // The move buttons appear once a fourth tab is added.
            if(webViewTabs.Count > 3)
            {
                moveTabObjs.SetActive(true);
            }
        }

        /// <summary>
        /// Looks up the view and its tab by instance ID. If the view is not listed, nothing
        /// changes. If the tab is missing, the view is still removed from webViews. Neither
        /// activeWebView nor rootWebView is changed here.
        /// </summary>
        public void RemoveWebViewTab(int destroyedWebViewInstanceID)
        {
            // check webview is exist or not
            var targetWebView =  webViews.SingleOrDefault(x => x.GetInstanceID().Equals(destroyedWebViewInstanceID));
            if(null == targetWebView)
            {
                Debug.LogWarning(String.Format("[NORVATECContentWindowWebPageActiveWebViewHandler][RemoveWebView] webview is not existed: {0}", destroyedWebViewInstanceID));
                return;
            }

            // remove webview
            webViews.Remove(targetWebView);
            Debug.Log(String.Format("[NORVATECContentWindowWebPageActiveWebViewHandler][RemoveWebViewTab] webview tab removed: {0}", destroyedWebViewInstanceID));


            // find webview tab by destroyedWebViewInstanceID
            var targetWebviewTab = webViewTabs.SingleOrDefault(x => x.GetWebViewId().Equals(destroyedWebViewInstanceID));
            if(null == targetWebviewTab)
            {
                Debug.LogWarning(String.Format("[NORVATECContentWindowWebPageActiveWebViewHandler][RemoveWebViewTab] webview tab obj is not existed: {0}", destroyedWebViewInstanceID));
                return;
            }

            // remove webview tab
            webViewTabs.Remove(targetWebviewTab);
            Destroy(targetWebviewTab.gameObject);
            Debug.Log(String.Format("[NORVATECContentWindowWebPageActiveWebViewHandler][RemoveWebViewTab] webview tab obj removed: {0}", destroyedWebViewInstanceID));
            // Hides the move buttons again once three or fewer tabs remain.
            if(webViewTabs.Count <= 3)
            {
                moveTabObjs.SetActive(false);
            }
        }

        /// <summary>
        /// Makes the root view active without attaching URL, title or zoom listeners; those are
        /// attached only in SetActiveWebViewTab.
        /// </summary>
        public void SetRootWebView(WebView nowWebView)
        {
            rootWebView = nowWebView;
            activeWebView = rootWebView;
        }

        public WebView GetRootWebView()
        {
            return rootWebView;
        }


        public void SetActiveWebViewTab(WebView nowWebView, bool isIovokeTabChangedEvent = true)
        {
            // remove listen event
            if (null != activeWebView)
            {
                activeWebView.Click(new Vector2(-1f, -1f));
                activeWebView.RemoveUrlChanged(OnUrlChanged);
                activeWebView.titleChanged -= OnTitleChanged;
                activeWebView.zoomChanged -= OnZoomChanged;
            }

            // change active webview
            activeWebView = nowWebView;

            activeWebView.AddUrlChanged(OnUrlChanged);
            activeWebView.titleChanged += OnTitleChanged;
            activeWebView.zoomChanged += OnZoomChanged;

	        // update webview tab 
            foreach(NORVATECContentWebpageTabBtnController norvaTecContentWebpageTabBtnController in webViewTabs)
            {
                // A tab is marked active only if it holds the new view's instance ID.
                norvaTecContentWebpageTabBtnController.SetActiveTab(norvaTecContentWebpageTabBtnController.GetWebViewId() == activeWebView.GetInstanceID(), false);
	        }

            //setzoom value
            ResetZoom(false);

            //setUrlText
            UpdateUrlText();

            if (isIovokeTabChangedEvent)
                OnAcitveTabChanged?.Invoke(this, nowWebView);

            // With a single tab, that tab is set active again, this time with true as the second
            // argument after the loop passed false.
            if (webViewTabs.Count == 1)
                webViewTabs[0].SetActiveTab(true, true);
        }

        /// <summary>
        /// Returns rootWebView unless it reports a popup and has a spawner, in which case the
        /// spawner's last popup view is returned. A missing spawner is logged and the root is
        /// returned.
        /// </summary>
        public WebView GetLastPopupWebView()
        {
            WebView lastPopupWebView = rootWebView;
            if (rootWebView.HasPopup())
            {
                if (null != rootWebView.GetNewBrowserUISpawner())
                {
                    lastPopupWebView = rootWebView.GetNewBrowserUISpawner().GetLastPopupWebView();
                }
                else
                {
                    Debug.LogError("[NORVATECContentWindowWebPageActiveWebViewHandler][GetLastPopupWebView] rootWebView.GetNewBrowserUISpawner() is null");
                }
            }
            return lastPopupWebView;
        }

        /// <summary>
        /// Each step is 15% of the baseline: with 1.5 that is 0.225, so one ZoomIn goes from 1.5 to
        /// 1.725, shown as 115.0% once UpdateZoomText runs. The text is not refreshed here.
        /// </summary>
        public void ZoomIn()
        {
            nowZoomValue += defaultZoom * 0.15f;
            Zoom(nowZoomValue);
        }

        public void ZoomOut()
        {
            // No lower bound is applied. Three steps down from 1.5 reach 0.825, which shows as
            // 55.0%.
            nowZoomValue -= defaultZoom * 0.15f;
            Zoom(nowZoomValue);
        }

        /// <summary>
        /// With isDefault false, the current value is reapplied; SetActiveWebViewTab uses this to
        /// carry zoom across tabs.
        /// </summary>
        public void ResetZoom(bool isDefault = true)
        {
            if (isDefault)
            {
                nowZoomValue = defaultZoom;
            }

            Zoom(nowZoomValue);
            UpdateZoomText();
        }

        /// <summary>
        /// Zooms a given view, which need not be the active one, and leaves the zoom text
        /// unchanged.
        /// </summary>
        public void ResetZoomByWebView(WebView nowWebVeiw, bool isDefault = true)
        {
            if (isDefault)
            {
                nowZoomValue = defaultZoom;
            }

            nowWebVeiw.Zoom(nowZoomValue);
        }

        public void Zoom(float zoom)
        {
            // Goes through activeWebView, so a view must have been made active before any zoom
            // call.
            activeWebView.Zoom(zoom);
        }

        private void OnZoomChanged(object sender, float zoom)
        {
            // Keeps the shared value in step with zoom changes reported by the active view.
            nowZoomValue = zoom;
            UpdateZoomText();
        }

        private void UpdateZoomText()
        {
            float value = 0;
            // A zero zoom is shown as 100.0% instead of 0.0%.
            if (nowZoomValue != 0)
            {
                value = nowZoomValue / defaultZoom;
            }
            else
            {
                value = 1f;
            }
            // P01 formats a percentage with one decimal, for example 1.725 / 1.5 = 1.15 becomes
            // 115.0%.
            string text = value.ToString("P01");
            statusBarWebPageCtrlView.SetZoomText(text);
        }

        private void OnUrlChanged(string url, string title)
        {
            Debug.Log("[NORVATECContentWindowWebPageActiveWebViewHandler::OnUrlChanged]");
            // Empty, whitespace or blank-page URLs are ignored, so the title is not overwritten
            // while a blank page loads.
            if (string.IsNullOrWhiteSpace(url) || string.IsNullOrEmpty(url) || url.Equals(WebView.blankURL))
            {
                return;
            }

            // In title-only mode, OnTitleChanged fills the title instead.
            if (false == statusBarWebPageCtrlView.GetOnlyTitleText())
            {
                UpdateUrlText();                
            }

            // The desktop/mobile button is updated only for unpublished windows and only when the
            // URL change carries no title.
            if (false == isPublished && string.IsNullOrEmpty(title))
            {
                ForceYouTubeSiteToDesktopView(url);
            }
        }

        /// <summary>
        /// Does nothing off mobile platforms. Otherwise the desktop/mobile view button is set true
        /// for YouTube, Vimeo or any URL the force-desktop check matches, and false for every other
        /// URL.
        /// </summary>
        private void ForceYouTubeSiteToDesktopView(string url)
        {
            if (false == Application.isMobilePlatform)
            {
                return;
            }

            bool isYoutubeSite = YoutubeWebViewActionHandler.CheckIsYoutube(url);

            bool isVimeoSite = VimeoWebViewActionHandler.CheckIsVimeo(url);

            bool forceToDesktopMode = ForceDesktopModeWebViewActionHandler.CheckForceToDesktopMode(url);


            if (isYoutubeSite || isVimeoSite || forceToDesktopMode)
            {
                menuView.UpdateDesktopMobileViewBtnStatus(true);
            }
            else
            {
                menuView.UpdateDesktopMobileViewBtnStatus(false);
            }
        }

        public void SetDisableUpdateUrlText(bool isDisableUpdateUrlText)
        {
            this.isDisableUpdateUrlText = isDisableUpdateUrlText;
        }

        /// <summary>
        /// Only the latest call counts: calling with 3 and then 5 seconds re-enables URL text
        /// updates 5 seconds after the second call.
        /// </summary>
        public void UpdateUrlTextByTime(float time)
        {
            if (null != showPlaylistHintCoroutine)
            {
                StopCoroutine(showPlaylistHintCoroutine);
                showPlaylistHintCoroutine = null;
            }
            showPlaylistHintCoroutine = StartCoroutine(ShowPlaylistHintCoroutine(time));
        }

        /// <summary>
        /// Works from the active view's URL, or an empty string if there is none. The playlist and
        /// bookmark buttons are updated only while their menu buttons are not pressed. With the
        /// bookmark menu pressed, the title shows the localized search placeholder, falling back to
        /// the key itself if no text is found. Otherwise it shows the URL, or a single space when
        /// the URL is empty.
        /// </summary>
        public void UpdateUrlText()
        {
            Debug.Log("[NORVATECContentWindowWebPageActiveWebViewHandler::UpdateUrlText]");
            if (isDisableUpdateUrlText)
            {
                Debug.Log("[NORVATECContentWindowWebPageActiveWebViewHandler::UpdateUrlText] isDisableUpdateUrlText is true, return");
                return;
            }
            string url = "";
            if (null != activeWebView)
            {
                url = activeWebView.CurrentSetUrl;
            }

            // update playlist
            if (false == menuView.GetPlalylistMenuButtonPressed())
            {
                menuView.UpdatePlaylistBtnStatus(url);
            }

            // update bookmark
            if (false == menuView.GetBookmarkMenuButtonPressed())
            {
                if (false == string.IsNullOrEmpty(url))
                {
                    statusBarWebPageCtrlView.SetTitleText(url);
                }
                else
                {
                    statusBarWebPageCtrlView.SetTitleText(" ");
                }
                menuView.UpdateBookmarkBtnStatus(url);
            }
            else
            {
                string placeholderStr = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_WebPage_Search_Placeholder");
                if (string.IsNullOrEmpty(placeholderStr))
                {
                    placeholderStr = "STRING_ContentWindow_WebPage_Search_Placeholder";
                }
                statusBarWebPageCtrlView.SetTitleText(placeholderStr);
            }
        }

        private IEnumerator<UnityEngine.WaitForSecondsRealtime> ShowPlaylistHintCoroutine(float second)
        {
            // Real-time wait, so the delay is unaffected by Time.timeScale.
            yield return new UnityEngine.WaitForSecondsRealtime(second);
            Debug.Log("NORVATECContentWindowWebPageMenuController::OnEachPlaylistClicked  ShowPlaylistHintCoroutine start update url text");
            SetDisableUpdateUrlText(false);
            UpdateUrlText();
        }

        /// <summary>
        /// Acts only in title-only mode. It shows the title, or a single space when the title is
        /// empty, and broadcasts the same text on the event bus keyed by the menu view's GameObject
        /// instance ID.
        /// </summary>
        private void OnTitleChanged(object sender, string title)
        {
            Debug.Log("[NORVATECContentWindowWebPageActiveWebViewHandler::OnTitleChanged]");
            if (statusBarWebPageCtrlView.GetOnlyTitleText())
            {
                if (false == string.IsNullOrEmpty(title))
                {
                    statusBarWebPageCtrlView.SetTitleText(title);
                    if (null != menuView)
                    {
                        EventBus.TriggerEvent(new NORVATECWebPageTitleChangeInformMirrorEvent(menuView.gameObject.GetInstanceID(), title));
                    }
                    else
                    {
                        Debug.LogError("[NORVATECContentWindowWebPageActiveWebViewHandler::OnTitleChanged] menuView is null");
                    }
                }
                else
                {
                    statusBarWebPageCtrlView.SetTitleText(" ");
                    if (null != menuView)
                    {
                        EventBus.TriggerEvent(new NORVATECWebPageTitleChangeInformMirrorEvent(menuView.gameObject.GetInstanceID(), " "));
                    }
                    else
                    {
                        Debug.LogError( "[NORVATECContentWindowWebPageActiveWebViewHandler::OnTitleChanged] menuView is null");
                    }
                }
                
            }
        }

        public void OnMoveleftBtnClicked()
        {
            Debug.Log($"[{nameof(NORVATECContentWindowWebPageActiveWebViewHandler)}::OnMoveleftBtnClicked]");
            // Shifts the tab row a fixed 277 units right per click, with no limit on how far it
            // can move.
            tabRect.anchoredPosition3D = tabRect.anchoredPosition3D + 277f * Vector3.right;
        }

        public void OnMoveRightBtnClicked()
        {
            Debug.Log($"[{nameof(NORVATECContentWindowWebPageActiveWebViewHandler)}::OnMoveRightBtnClicked]");
            // Shifts the tab row 277 units left per click, the exact opposite of
            // OnMoveleftBtnClicked.
            tabRect.anchoredPosition3D = tabRect.anchoredPosition3D + 277f * Vector3.left;    
        }
    }
}
