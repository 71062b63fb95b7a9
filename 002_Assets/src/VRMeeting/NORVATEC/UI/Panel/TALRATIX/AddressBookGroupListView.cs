/*
 * Drives the group tab of the address book panel by switching serialized UI roots on and off and
 * filling localized labels; it holds no list data of its own. Callers move it between states
 * through public methods: the loading screen, the normal group list, the search results, the empty
 * placeholder and the create-group flow. Each method sets a fixed set of objects. One label,
 * emptyGroupHistoryLabel, is shared by the no-friends, no-groups and no-search-results cases, so
 * its text depends on which method ran last. Every toggle goes through small private helpers that
 * skip null references and objects already in the wanted state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using VRMeeting.Menu.InteractionMenu;
using VRMeeting.AddressBook;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    public class AddressBookGroupListView : MonoBehaviour
    {
        /// <summary>
        /// Parent of the whole group list; its own activeSelf flag is what IsGroupListUiVisible
        /// reports.
        /// </summary>
        [SerializeField] private GameObject groupListUIRoot;

        [SerializeField] private GameObject listLoadingScreenUIRoot;

        [SerializeField] private GameObject scrollViewDefaultUIRoot;
        /// <summary>
        /// Default parent for rows built by GenerateGroupItem when no other parent is passed.
        /// </summary>
        [SerializeField] private GameObject scrollViewDefaultListRoot;

        [SerializeField] private GameObject scrollViewSearchUIRoot;

        [SerializeField] private GameObject groupItemPrefab;

        /// <summary>
        /// Shared empty-state label; SetEmptyGroupListUI, ShowSearchGroupEmptyResultsUI and
        /// ChangeLanguage each write a different message into it.
        /// </summary>
        [SerializeField] private TextMeshProUGUI emptyGroupHistoryLabel;
        [SerializeField] private GameObject addFriendBtn;
        [SerializeField] private TextMeshProUGUI addFriendBtnText;
        [SerializeField] private GameObject newGroupBtn;
        [SerializeField] private TextMeshProUGUI newGroupBtnText;

        [SerializeField] private GameObject rightBtRoot;

        [SerializeField] private GameObject addFriendsBtn;
        [SerializeField] private GameObject createGroupBtn;
        [SerializeField] private GameObject startChatBtn;
        [SerializeField] private GameObject searchBtn;
        [SerializeField] private GameObject filterBtn;
        [SerializeField] private GameObject statusOptionsRoot;

        [SerializeField] private GameObject startChatRoot;
        [SerializeField] private GameObject rightChatView;
        [SerializeField] private GameObject rightChatEmpty;
        [SerializeField] private GameObject rightEmptyContact;
        [SerializeField] private GameObject rightEmptySearch;
        [SerializeField] private GameObject rightEmptyGroup;
        [SerializeField] private GameObject rightStartChatRightRoot;
        /// <summary>
        /// Next button of the create-group panel; in this class its enabled state changes only
        /// through SetCreateGroupNextButtonInteractable.
        /// </summary>
        [SerializeField] private InteractButton rightStartChatRightRootNextButton;

        [SerializeField] private GameObject topButtonBar;
        [SerializeField] private GameObject newGroupBackBt;
        [SerializeField] private TextMeshProUGUI newGroupBackButtonTitleText;
        [SerializeField] private GameObject searchBar;

        [SerializeField] private GameObject friendListContentRoot;
        [SerializeField] private GameObject contactItemPrefab;

        #region UI

        /// <summary>
        /// Re-reads the localized strings for the current language. The empty-state message is
        /// picked with the same friend-count rule as SetEmptyGroupListUI: 0 friends gives the
        /// no-friend title, any other count gives the no-group message. If the search no-results
        /// text is showing, it is replaced. The data manager singleton is read here, so that
        /// instance must exist before this runs.
        /// </summary>
        public void ChangeLanguage()
        {
            SetText(addFriendBtnText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Add_Friend_Btn"));
            SetText(newGroupBtnText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Create_Group_Btn"));
            SetText(newGroupBackButtonTitleText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Create_Group_Btn"));
            if (VRMeetingAddressBookDataManager.instance.FriendList.Count == 0)
            {
                SetText(emptyGroupHistoryLabel, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_NoFriend_ContentEmpty_Title"));
            }
            else
            {
                SetText(emptyGroupHistoryLabel, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Group_No_Group_Has_Friend_Content_Empty_Message"));
            }
        }

        /// <summary>
        /// Uses activeSelf, so it reports the root's own flag and can return true while a parent is
        /// inactive; an unset reference counts as hidden.
        /// </summary>
        public bool IsGroupListUiVisible()
        {
            if (groupListUIRoot != null)
            {
                return groupListUIRoot.activeSelf;
            }
            return false;
        }

        /// <summary>
        /// Same rule as IsGroupListUiVisible, applied to the default scroll view.
        /// </summary>
        public bool IsDefaultGroupViewVisible()
        {
            if (scrollViewDefaultUIRoot != null)
            {
                return scrollViewDefaultUIRoot.activeSelf;
            }
            return false;
        }

        /// <summary>
        /// Shows the list and the right button bar and hides the loading screen. Of the top buttons
        /// only create-group and search stay on, and the search bar is closed, so the tab opens in
        /// its plain list state.
        /// </summary>
        public void EnableGroupListUI()
        {

            Debug.Log("[AddressBookChatListView::EnableGroupListUI]");

            SetGameObjectActive(groupListUIRoot, true);
            SetGameObjectActive(listLoadingScreenUIRoot, false);

            SetGameObjectActive(rightBtRoot, true);

            SetGameObjectActive(addFriendsBtn, false);
            SetGameObjectActive(createGroupBtn, true);
            SetGameObjectActive(startChatBtn, false);
            SetGameObjectActive(searchBtn, true);
            SetGameObjectActive(filterBtn, false);
            SetGameObjectActive(statusOptionsRoot, false);
            
            SetGameObjectActive(searchBar, false);
        }

        /// <summary>
        /// Hides the list and every create-group piece. The right button root, the add-friends
        /// button and the filter button keep whatever state they had.
        /// </summary>
        public void DisableGroupListUI()
        {
            SetGameObjectActive(groupListUIRoot, false);
            SetGameObjectActive(listLoadingScreenUIRoot, false);
            
            SetGameObjectActive(createGroupBtn, false);
            SetGameObjectActive(startChatBtn, false);
            SetGameObjectActive(searchBtn, false);
            SetGameObjectActive(searchBar, false);
            SetGameObjectActive(newGroupBackBt, false);

            SetGameObjectActive(startChatRoot, false);
            SetGameObjectActive(rightStartChatRightRoot, false);
        }

        /// <summary>
        /// Loading state: the list and the create-group panel are hidden while the loading screen
        /// shows.
        /// </summary>
        public void EnableListLoadingUI()
        {
            SetGameObjectActive(groupListUIRoot, false);
            SetGameObjectActive(listLoadingScreenUIRoot, true);
            SetGameObjectActive(startChatRoot, false);
        }

        public void EnableDefaultView()
        {
            SetGameObjectActive(scrollViewDefaultUIRoot, true);
            SetGameObjectActive(scrollViewSearchUIRoot, false);
        }

        /// <summary>
        /// Unlike EnableDefaultView, this also hides the loading screen and reactivates the list
        /// root, so it works when called straight from the loading state.
        /// </summary>
        public void EnableSearchView()
        {
            SetGameObjectActive(scrollViewDefaultUIRoot, false);
            SetGameObjectActive(scrollViewSearchUIRoot, true);
            SetGameObjectActive(listLoadingScreenUIRoot, false);
            SetGameObjectActive(groupListUIRoot, true);
        }

        public void ScrollSearchViewBackToTop()
        {
            if (null != scrollViewSearchUIRoot &&
                null != scrollViewSearchUIRoot.GetComponent<ScrollRect>())
            {
                // ScrollRect counts 1 as the top of its vertical range; the value written here
                // sits just past that.
                scrollViewSearchUIRoot.GetComponent<ScrollRect>().verticalNormalizedPosition = 1.001f;
            }
        }

        /// <summary>
        /// true shows the empty placeholder and hides the default list; false does the reverse.
        /// With true, the friend count picks the offer. With 0 friends, the add-friend button and
        /// the no-friend title appear. With 3 friends, the new-group button and the no-group
        /// message appear instead. Search is made non-interactive while empty and restored on
        /// false.
        /// </summary>
        public void SetEmptyGroupListUI(bool value)
        {
            if (value == true)
            {
                if (VRMeetingAddressBookDataManager.instance.FriendList.Count == 0)
                {
                    SetText(emptyGroupHistoryLabel, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_NoFriend_ContentEmpty_Title"));
                    SetGameObjectActive(addFriendBtn, true);
                    SetGameObjectActive(newGroupBtn, false);
                }
                else
                {
                    SetText(emptyGroupHistoryLabel, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Group_No_Group_Has_Friend_Content_Empty_Message"));
                    SetGameObjectActive(addFriendBtn, false);
                    SetGameObjectActive(newGroupBtn, true);
                }
                SetButtonInteractable(searchBtn, false);
                SetGameObjectActive(scrollViewDefaultUIRoot, false);
            }
            else
            {
                SetGameObjectActive(addFriendBtn, false);
                SetGameObjectActive(newGroupBtn, false);
                SetButtonInteractable(searchBtn, true);
                SetGameObjectActive(scrollViewDefaultUIRoot, true);
            }
            // Runs after both branches, so the label's visibility always follows the flag.
            SetTextVisible(emptyGroupHistoryLabel, value);
        }

        /// <summary>
        /// Reuses the empty-state label for a search with no hits. Both scroll views, the loading
        /// screen and both offer buttons are hidden, and the list root is reactivated last.
        /// </summary>
        public void ShowSearchGroupEmptyResultsUI()
        {
            SetText(emptyGroupHistoryLabel, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Group_Search_No_Results_Message"));
            SetGameObjectActive(scrollViewDefaultUIRoot, false);
            SetGameObjectActive(scrollViewSearchUIRoot, false);
            SetGameObjectActive(listLoadingScreenUIRoot, false);
            SetGameObjectActive(addFriendBtn, false);
            SetGameObjectActive(newGroupBtn, false);
            SetTextVisible(emptyGroupHistoryLabel, true);

            SetGameObjectActive(groupListUIRoot, true);
        }

        /// <summary>
        /// Switches into the create-group flow. The back button, the search bar and the selection
        /// panels show. The top bar, the list and every right-side placeholder and chat view are
        /// hidden. The next button starts disabled until SetCreateGroupNextButtonInteractable(true)
        /// is called.
        /// </summary>
        public void EnableStartAGroupUI()
        {
            Debug.Log("[AddressBookGroupListView::EnableStartAGroupUI]");
            SetGameObjectActive(newGroupBackBt, true);
            // Resets the title to the create-group text on every entry, replacing any title set
            // through setEditGroupBackButtonTitleText.
            SetText(newGroupBackButtonTitleText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Create_Group_Btn"));
            SetGameObjectActive(searchBar, true);

            SetGameObjectActive(startChatRoot, true);
            SetGameObjectActive(rightStartChatRightRoot, true);

            SetCreateGroupNextButtonInteractable(false);

            SetGameObjectActive(topButtonBar, false);
            SetGameObjectActive(groupListUIRoot, false);
            SetGameObjectActive(rightEmptyGroup, false);
            SetGameObjectActive(rightEmptyContact, false);
            SetGameObjectActive(rightEmptySearch, false);
            SetGameObjectActive(rightChatEmpty, false);
            SetGameObjectActive(rightChatView, false);

            SetGameObjectActive(listLoadingScreenUIRoot, false);
        }

        public void setEditGroupBackButtonTitleText(string title)
        {
            SetText(newGroupBackButtonTitleText, title);
        }

        /// <summary>
        /// Leaves the create-group flow without a result: undoes EnableStartAGroupUI and shows the
        /// no-group placeholder on the right.
        /// </summary>
        public void DisableStartAGroupUI()
        {
            Debug.Log("[AddressBookGroupListView::DisableStartAGroupUI]");
            SetGameObjectActive(newGroupBackBt, false);
            SetGameObjectActive(searchBar, false);

            SetGameObjectActive(startChatRoot, false);
            SetGameObjectActive(rightStartChatRightRoot, false);

            SetGameObjectActive(topButtonBar, true);
            SetGameObjectActive(groupListUIRoot, true);
            SetGameObjectActive(rightEmptyGroup, true);
        }

        /// <summary>
        /// Same steps as DisableStartAGroupUI except rightEmptyGroup is left untouched, so the
        /// right side is not reset to the placeholder.
        /// </summary>
        public void StartAGroupSuccessfulUI()
        {
            SetGameObjectActive(newGroupBackBt, false);
            SetGameObjectActive(searchBar, false);

            SetGameObjectActive(startChatRoot, false);
            SetGameObjectActive(rightStartChatRightRoot, false);

            SetGameObjectActive(topButtonBar, true);
            SetGameObjectActive(groupListUIRoot, true);
        }

        /// <summary>
        /// Instantiates one group row under targetParrent, or under the default list root when none
        /// is given. Returns null when the prefab is unset. The caller owns the new object; nothing
        /// in this class destroys it.
        /// </summary>
        public GameObject GenerateGroupItem(Transform targetParrent = null)
        {
            GameObject go = null;

            if (groupItemPrefab != null)
            {
                if (targetParrent != null)
                {
                    go = UnityEngine.Object.Instantiate(groupItemPrefab, targetParrent);
                }
                else
                {
                    go = UnityEngine.Object.Instantiate(groupItemPrefab, scrollViewDefaultListRoot.transform);
                }
            }
            return go;
        }

        /// <summary>
        /// Acts only on a change. Going from disabled to true calls SetBtnEnable(true) and then
        /// SetBtnToNormal to reset its look. A repeated true or false does nothing.
        /// </summary>
        public void SetCreateGroupNextButtonInteractable(bool value)
        {
            if (rightStartChatRightRootNextButton != null)
            {
                if (rightStartChatRightRootNextButton.IsEnable != value)
                {
                    rightStartChatRightRootNextButton.SetBtnEnable(value);
                    if (value)
                    {
                        rightStartChatRightRootNextButton.SetBtnToNormal();
                    }
                }
            }
        }

        /// <summary>
        /// Creates one contact row under friendListContentRoot and returns the new instance.
        /// </summary>
        public GameObject AddFriend(FriendGraph.IUser user)
        {
            GameObject go = Instantiate(contactItemPrefab, friendListContentRoot.transform);
            return go;
        }

        /// <summary>
        /// Every toggle in this class passes through here: null references are skipped and
        /// SetActive is called only when the state differs.
        /// </summary>
        void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }

        void SetText(TextMeshProUGUI theText, string value)
        {
            if (theText != null)
            {
                theText.SetText(value);
            }
        }

        /// <summary>
        /// Toggles the label's GameObject rather than the text component, with the same null and
        /// no-change checks.
        /// </summary>
        void SetTextVisible(TextMeshProUGUI theText, bool value)
        {
            if (theText != null && theText.gameObject.activeSelf != value)
            {
                theText.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// Switches the button's enabled state and its collider together. Objects without an
        /// InteractButton component are left alone.
        /// </summary>
        void SetButtonInteractable(GameObject obj, bool value)
        {
            if (obj != null)
            {
                InteractButton newBtn = obj.GetComponent<InteractButton>();
                if (newBtn != null)
                {
                    newBtn.SetBtnEnable(value);
                    newBtn.SetColliderEnable(value);
                }
            }
        }

        #endregion
    }
}
