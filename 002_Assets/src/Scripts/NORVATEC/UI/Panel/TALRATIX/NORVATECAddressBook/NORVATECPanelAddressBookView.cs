/*
 * Drives the visible state of an address-book panel: which button of each normal/active tab pair
 * is shown, whether the search bar, list title and add-friend back button appear, and which
 * localized text the title, search field and status bar carry. Callers pick a mode with one of the
 * Enable methods and then set the matching title with a Set...Title method. The two steps are
 * separate, so a mode change does not relabel the list. All activation goes through one guarded
 * helper that ignores unassigned references and skips redundant SetActive calls.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.NORVATEC.UI.Panel.PA;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    /// <summary>
    /// Derives from NORVATECUiStackObjView. The state shown here is only the active flags and texts
    /// of the scene-wired serialized objects.
    /// </summary>
    public class NORVATECPanelAddressBookView : NORVATECUiStackObjView
    {
        /// <summary>
        /// Selects which of the two close buttons ShowSearchBarCloseButton shows; None hides both.
        /// </summary>
        public enum SearchBarCloseButton
        {
            None,
            Inside,
            Outside,
        }

        /// <summary>
        /// The Enable methods dereference this directly to toggle its GameObject, so it must be
        /// assigned for them to work, while the Set...Title methods tolerate null.
        /// </summary>
        [SerializeField] private TextMeshProUGUI listViewTitleText;
        /// <summary>
        /// Each tab has two objects, a normal button and an active-state button. Every mode shows
        /// exactly one of each pair, except EnableSearchForAddFriend, which leaves the chat pair as
        /// the previous mode set it.
        /// </summary>
        [SerializeField] private GameObject chatTabButton;
        [SerializeField] private GameObject chatActiveTabButton;
        [SerializeField] private GameObject searchTabButton;
        [SerializeField] private GameObject searchActiveTabButton;
        [SerializeField] private GameObject chatTabUnreadChatNotification;
        
        [SerializeField] private TextMeshProUGUI searchText;
        [SerializeField] private TextMeshProUGUI statusBarText;
        /// <summary>
        /// Hidden by EnableSearchTab and EnableSearchForAddFriend. No method here shows it again,
        /// so it stays hidden after switching to another mode unless other code reactivates it.
        /// </summary>
        [SerializeField] private GameObject topButtonBarRightBtnRoot;
        [SerializeField] private GameObject searchBar;
        [SerializeField] private GameObject addFriendBackBtnRoot;
        [SerializeField] private TextMeshProUGUI addFriendBackBtnText;
        [SerializeField] private GameObject rightView;
        
        /// <summary>
        /// Two alternative close buttons for the search, one inside the search bar and one outside
        /// it; at most one is active after ShowSearchBarCloseButton.
        /// </summary>
        [SerializeField] private GameObject closeSearchInsideSearchBar;
        [SerializeField] private GameObject closeSearchOutsideSearchBar;

        /// <summary>
        /// Rereads the status bar text and the add-friend label for the current language. The list
        /// title is not refreshed here and keeps its old text until one of the Set...Title methods
        /// runs again.
        /// </summary>
        public void ChangeLanguage()
        {
            if (statusBarText != null)
            {
                statusBarText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Title_Friends");
            }
            SetAddFriendTitle();
        }

        /// <summary>
        /// Hides both buttons first, so switching from Inside to Outside never leaves two visible;
        /// None ends with neither shown.
        /// </summary>
        public void ShowSearchBarCloseButton(SearchBarCloseButton closeButton)
        {
            SetGameObjectActive(closeSearchInsideSearchBar, false);
            SetGameObjectActive(closeSearchOutsideSearchBar, false);
            
            if (SearchBarCloseButton.Inside == closeButton)
            {
                SetGameObjectActive(closeSearchInsideSearchBar, true);
            }
            else if (SearchBarCloseButton.Outside == closeButton)
            {
                SetGameObjectActive(closeSearchOutsideSearchBar, true);
            }
        }

        public void EnableRightView(bool enable)
        {
            SetGameObjectActive(rightView, enable);
        }
        
        /// <summary>
        /// Contact list mode shows both tabs in their normal state, shows the search bar and title,
        /// and hides the add-friend back button. EnableFavoriteListTab sets the same pattern in a
        /// different order.
        /// </summary>
        public void EnableContactListTab()
        {
            SetGameObjectActive(chatTabButton, true);
            SetGameObjectActive(chatActiveTabButton, false);
            SetGameObjectActive(searchTabButton, true);
            SetGameObjectActive(searchActiveTabButton, false);
            SetGameObjectActive(searchBar, true);
            SetGameObjectActive(listViewTitleText.gameObject, true);
            SetGameObjectActive(addFriendBackBtnRoot, false);
        }

        public void EnableFavoriteListTab()
        {
            SetGameObjectActive(searchTabButton, true);
            SetGameObjectActive(searchActiveTabButton, false);
            SetGameObjectActive(chatTabButton, true);
            SetGameObjectActive(chatActiveTabButton, false);
            SetGameObjectActive(searchBar, true);
            SetGameObjectActive(listViewTitleText.gameObject, true);
            SetGameObjectActive(addFriendBackBtnRoot, false);
        }

        /// <summary>
        /// Same layout as the contact list, plus a reset of the chat active button through its
        /// InteractButton, even though that button is being hidden.
        /// </summary>
        public void EnableGroupListTab()
        {
            SetGameObjectActive(chatTabButton, true);
            SetGameObjectActive(chatActiveTabButton, false);
            // The GetComponent result is used without a check, so the chat active button must
            // carry an InteractButton or this call throws.
            chatActiveTabButton.GetComponent<InteractButton>().SetBtnToNormal();
            SetGameObjectActive(searchTabButton, true);
            SetGameObjectActive(searchActiveTabButton, false);
            SetGameObjectActive(searchBar, true);
            SetGameObjectActive(listViewTitleText.gameObject, true);
            SetGameObjectActive(addFriendBackBtnRoot, false);
        }

        /// <summary>
        /// Chat mode swaps the chat pair to its active button and resets that button through
        /// SetBtnToNormal; the search pair stays normal.
        /// </summary>
        public void EnableChatTab()
        {
            SetGameObjectActive(chatTabButton, false);
            SetGameObjectActive(chatActiveTabButton, true);
            chatActiveTabButton.GetComponent<InteractButton>().SetBtnToNormal();
            SetGameObjectActive(searchTabButton, true);
            SetGameObjectActive(searchActiveTabButton, false);
            SetGameObjectActive(searchBar, true);
            SetGameObjectActive(listViewTitleText.gameObject, true);
            SetGameObjectActive(addFriendBackBtnRoot, false);
        }

        /// <summary>
        /// Search mode shows the active search button, keeps chat normal, and hides the right-hand
        /// top bar buttons.
        /// </summary>
        public void EnableSearchTab()
        {
            SetGameObjectActive(chatTabButton, true);
            SetGameObjectActive(chatActiveTabButton, false);
            SetGameObjectActive(searchTabButton, false);
            SetGameObjectActive(searchActiveTabButton, true);
            SetGameObjectActive(topButtonBarRightBtnRoot, false);
            SetGameObjectActive(searchBar, true);
            SetGameObjectActive(listViewTitleText.gameObject, true);
            SetGameObjectActive(addFriendBackBtnRoot, false);
        }

        /// <summary>
        /// The list title is replaced by the back button labeled in SetAddFriendTitle. The chat tab
        /// pair is not touched.
        /// </summary>
        public void EnableSearchForAddFriend()
        {
            SetGameObjectActive(searchTabButton, true);
            SetGameObjectActive(searchActiveTabButton, false);
            SetGameObjectActive(topButtonBarRightBtnRoot, false);
            SetGameObjectActive(searchBar, true);
            SetGameObjectActive(listViewTitleText.gameObject, false);
            SetGameObjectActive(addFriendBackBtnRoot, true);
        }

        public void EnablePendingRequestTab()
        {
            SetGameObjectActive(chatTabButton, true);
            SetGameObjectActive(chatActiveTabButton, false);
            SetGameObjectActive(searchTabButton, true);
            SetGameObjectActive(searchActiveTabButton, false);
            // Pending-request mode is the only mode that hides the search bar.
            SetGameObjectActive(searchBar, false);
            SetGameObjectActive(listViewTitleText.gameObject, true);
            SetGameObjectActive(addFriendBackBtnRoot, false);
        }

        /// <summary>
        /// The unread marker is independent of the tab mode; no Enable...Tab method touches it.
        /// </summary>
        public void EnableUnreadChatNotification()
        {
            SetGameObjectActive(chatTabUnreadChatNotification, true);
        }

        public void DisableUnreadChatNotification()
        {
            SetGameObjectActive(chatTabUnreadChatNotification, false);
        }
        
        
        /// <summary>
        /// Null objects are ignored, and SetActive runs only when activeSelf differs, so repeated
        /// calls with the same value do nothing. Because this checks activeSelf, a child under an
        /// inactive parent still counts as active here.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }

        /// <summary>
        /// Looks the key up in the current language, whereas SetSearchText below writes the given
        /// string unchanged.
        /// </summary>
        public void SetSearchTextByLocalizationKey(string key)
        {
            if (searchText != null)
            {
                searchText.text = LanguageManager.Instance.GetTextValue(key);
            }
        }
        
        public void SetSearchText(string keyword)
        {
            if (searchText != null)
            {
                searchText.text = keyword;
            }
        }

        /// <summary>
        /// The title setters only change the text. They do not switch modes and do nothing when the
        /// title is unassigned.
        /// </summary>
        public void SetContactListTitle()
        {
            if (listViewTitleText != null)
            {
                listViewTitleText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_ContacList");
            }
        }
        
        public void SetFavoriteListTitle()
        {
            if (listViewTitleText != null)
            {
                listViewTitleText.text = LanguageManager.Instance.GetTextValue("STRING_Addressbook_Favorite_Title_Favorites");
            }
        }
        
        public void SetGroupListTitle()
        {
            if (listViewTitleText != null)
            {
                listViewTitleText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Groups_Title");
            }
        }

        public void SetChatListTitle()
        {
            if (listViewTitleText != null)
            {
                listViewTitleText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Title");
            }
        }

        public void SetGlobalSearchTitle()
        {
            if (listViewTitleText != null)
            {
                listViewTitleText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_GlobalSearch_Title");
            }
        }

        public void SetAddFriendTitle()
        {
            if (addFriendBackBtnText != null)
            {
                addFriendBackBtnText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Add_Friend_Btn");
            }
        }

        /// <summary>
        /// The localized text is used as a string.Format pattern with the count as argument 0. A
        /// {0} placeholder in it receives the number, e.g. 3 pending requests put "3" there; a
        /// pattern without a placeholder shows no count.
        /// </summary>
        public void SetPendingRequestListTitle(int number)
        {
            if (listViewTitleText != null)
            {
                listViewTitleText.text = string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_PendingRequest_Title"), number);
            }
        }

        /// <summary>
        /// Applies to both chat buttons whether shown or not, so the interactable state carries
        /// over when a later mode swaps between the normal and active button.
        /// </summary>
        public void SetChatButtonInteractable(bool value)
        {
            SetButtonInteractable(chatTabButton, value);
            SetButtonInteractable(chatActiveTabButton, value);
        }

        /// <summary>
        /// Objects without an InteractButton are skipped; otherwise the button's enable flag and
        /// its collider are always set together to the same value.
        /// </summary>
        private void SetButtonInteractable(GameObject obj, bool value)
        {
            if (obj != null)
            {
                InteractButton btn = obj.GetComponent<InteractButton>();
                if (btn != null)
                {
                    btn.SetBtnEnable(value);
                    btn.SetColliderEnable(value);
                }
            }
        }
    }
}
