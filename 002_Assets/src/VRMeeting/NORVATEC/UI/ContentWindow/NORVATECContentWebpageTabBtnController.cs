using BRARIBEXWebView;
using TMPro;
using UnityEngine;

namespace VRMeeting.NORVATEC.UI.ContentWindow
{
    /// <summary>
    /// A tab of a web page window, one a web view: shows its page's title, makes it the active tab when clicked, and
    /// closes its web view (all but the window's own web view, and a tab left alone).
    /// </summary>
    public class NORVATECContentWebpageTabBtnController : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI titleText;
        [SerializeField]
        private GameObject activeMark;
        [SerializeField]
        private GameObject closeBtn;

        private NORVATECContentWindowWebPageActiveWebViewHandler handler;
        private WebView webView;
        private bool isNoDestroyWebView;

        public void Init(NORVATECContentWindowWebPageActiveWebViewHandler inHandler, WebView inWebView, bool inIsNoDestroyWebView)
        {
            handler = inHandler;
            webView = inWebView;
            isNoDestroyWebView = inIsNoDestroyWebView;
            name = inWebView.name;
            titleText.text = inWebView.CurrentSetUrl;
            webView.titleChanged += OnTitleChanged;
        }

        private void OnDestroy()
        {
            if (null != webView)
            {
                webView.titleChanged -= OnTitleChanged;
            }
        }

        private void OnTitleChanged(object sender, string inTitle)
        {
            titleText.text = string.IsNullOrEmpty(inTitle) ? webView.CurrentSetUrl : inTitle;
        }

        public int GetWebViewId()
        {
            return webView.GetInstanceID();
        }

        /// <summary>Marks the tab active or not; a tab left alone cannot be closed.</summary>
        public void SetActiveTab(bool inIsActive, bool inIsOnlyTab)
        {
            activeMark.SetActive(inIsActive);
            closeBtn.SetActive(!isNoDestroyWebView && !inIsOnlyTab);
        }

        public void OnTabBtnClick()
        {
            handler.SetActiveWebViewTab(webView);
        }

        public void OnCloseBtnClick()
        {
            int tempId = GetWebViewId();
            if (handler.GetActiveWebView() == webView)
            {
                handler.SetActiveWebViewTab(handler.GetRootWebView());
            }
            Destroy(webView.gameObject);
            handler.RemoveWebViewTab(tempId);
        }
    }
}
