using System.Collections.Generic;
using BRARIBEXWebView;
using TMPro;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.NORVATEC.UI.ContentWindow
{
    /// <summary>
    /// The menu of a web page window: the desktop/mobile view button (video and mobile sites), the playlist button (the
    /// page goes to the playlist) and its menu, the bookmark button (the page bookmarked or not) and the bookmark menu.
    /// </summary>
    public class NORVATECContentWindowWebPageMenuView : MonoBehaviour
    {
        [SerializeField]
        private GameObject desktopMobileViewBtn;
        [SerializeField]
        private InteractButton playlistBtn;
        [SerializeField]
        private GameObject playlistMenu;
        [SerializeField]
        private GameObject playlistItemTemplate;
        [SerializeField]
        private InteractButton bookmarkBtn;
        [SerializeField]
        private GameObject bookmarkedMark;
        [SerializeField]
        private GameObject bookmarkMenu;

        private readonly List<string> bookmarks = new List<string>();

        public List<string> Bookmarks
        {
            get
            {
                return bookmarks;
            }
        }

        public void UpdateDesktopMobileViewBtnStatus(bool inShow)
        {
            desktopMobileViewBtn.SetActive(inShow);
        }

        public bool GetPlalylistMenuButtonPressed()
        {
            return playlistMenu.activeSelf;
        }

        public bool GetBookmarkMenuButtonPressed()
        {
            return bookmarkMenu.activeSelf;
        }

        /// <summary>A page (not a blank one) can go to the playlist.</summary>
        public void UpdatePlaylistBtnStatus(string inUrl)
        {
            playlistBtn.SetBtnEnable(!string.IsNullOrEmpty(inUrl) && inUrl != WebView.blankURL);
        }

        public void UpdateBookmarkBtnStatus(string inUrl)
        {
            bookmarkBtn.SetBtnEnable(!string.IsNullOrEmpty(inUrl) && inUrl != WebView.blankURL);
            bookmarkedMark.SetActive(bookmarks.Contains(inUrl));
        }

        public void OnPlaylistMenuBtnClick()
        {
            playlistMenu.SetActive(!playlistMenu.activeSelf);
        }

        /// <summary>An item of the playlist menu (the page's URL), pressed by the callback.</summary>
        public void AddPlaylistItem(string inUrl, UnityEngine.Events.UnityAction inOnPressed)
        {
            GameObject tempItem = Instantiate(playlistItemTemplate, playlistItemTemplate.transform.parent);
            tempItem.name = "Item " + (tempItem.transform.parent.childCount - 1);
            tempItem.SetActive(true);
            tempItem.GetComponentInChildren<TextMeshProUGUI>(true).text = inUrl;
            tempItem.GetComponent<InteractButton>().OnPressedUpEvent.AddListener(inOnPressed);
        }
    }
}
