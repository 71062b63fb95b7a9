using System;
using TMPro;
using UnityEngine;

namespace VRMeeting.NORVATEC.UI
{
    /// <summary>
    /// The status bar of a web page window: the zoom (%), the page's title or its URL (switched), and the bookmark menu
    /// button (the menu shown or hidden is told to OnBookmarkMenuEnableChanged).
    /// </summary>
    public class NORVATECStatusBarForWebPageWindowView : NORVATECStatusBarBaseView
    {
        [SerializeField]
        private TextMeshProUGUI zoomText;
        [SerializeField]
        private GameObject bookmarkMenu;
        [SerializeField]
        private bool onlyTitleText = true;

        public event EventHandler<bool> OnBookmarkMenuEnableChanged;

        public void SetZoomText(string inText)
        {
            zoomText.text = inText;
        }

        /// <summary>The bar shows the page's title (else its URL).</summary>
        public bool GetOnlyTitleText()
        {
            return onlyTitleText;
        }

        public void OnTitleUrlSwitchBtnClick()
        {
            onlyTitleText = !onlyTitleText;
        }

        public void OnBookmarkMenuBtnClick()
        {
            bookmarkMenu.SetActive(!bookmarkMenu.activeSelf);
            OnBookmarkMenuEnableChanged?.Invoke(this, bookmarkMenu.activeSelf);
        }
    }
}
