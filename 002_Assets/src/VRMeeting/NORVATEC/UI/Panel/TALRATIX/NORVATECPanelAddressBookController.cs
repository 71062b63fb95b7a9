using UnityEngine;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    /// <summary>
    /// The address-book panel: which tab, chat page and right-hand view show, for the panel's parts to ask; its tab
    /// buttons switch the tabs, and opening the panel opens its chat tab.
    /// </summary>
    public class NORVATECPanelAddressBookController : MonoBehaviour
    {
        public enum ActiveTab
        {
            None,
            Chat,
            Search
        }

        public enum ActiveChatPage
        {
            ChatList,
            ChatNewChat,
            CreateChatFriendList,
            SearchFriendInCreateChat
        }

        public enum ActiveRightView
        {
            None,
            Profile,
            ChatEmpty,
            GroupEmpty,
            LoadingScreen,
            EditChatNickName,
            RsrChat,
            FriendsList,
            EditChatMemberList,
            UserList
        }

        public static ActiveTab CurrentActiveTab { get; set; }

        public static ActiveChatPage CurrentActiveChatPage { get; set; }

        public static ActiveRightView CurrentActiveRightView { get; set; }

        /// <summary>Whether the contact rows show for adding friends (their add buttons).</summary>
        public static bool showingAddFriendUI;

        [SerializeField] private NORVATECPanelAddressBookView norvaTecPanelAddressBookView;
        [SerializeField] private AddressBookChatListController addressBookChatListController;
        [SerializeField] private AddressBookDetailAreaProfileController addressBookDetailAreaProfileController;

        public static bool isTab(ActiveTab tab)
        {
            return CurrentActiveTab == tab;
        }

        public static bool isChatPage(ActiveChatPage page)
        {
            return CurrentActiveChatPage == page;
        }

        private void OnEnable()
        {
            norvaTecPanelAddressBookView.ChangeLanguage();
            OnChatTabPress();
        }

        private void OnDisable()
        {
            addressBookChatListController.DisableChatList();
            CurrentActiveTab = ActiveTab.None;
            CurrentActiveRightView = ActiveRightView.None;
        }

        public void OnChatTabPress()
        {
            Debug.Log("[NORVATECPanelAddressBookController][OnChatTabPress]");
            CurrentActiveTab = ActiveTab.Chat;
            norvaTecPanelAddressBookView.EnableChatTab();
            norvaTecPanelAddressBookView.SetChatListTitle();
            addressBookChatListController.EnableChatList();
        }

        /// <summary>The search tab: the chat list goes and the right view waits, empty, for a user to show.</summary>
        public void OnSearchTabPress()
        {
            Debug.Log("[NORVATECPanelAddressBookController][OnSearchTabPress]");
            addressBookChatListController.DisableChatList();
            CurrentActiveTab = ActiveTab.Search;
            showingAddFriendUI = false;
            norvaTecPanelAddressBookView.EnableSearchTab();
            norvaTecPanelAddressBookView.SetGlobalSearchTitle();
            norvaTecPanelAddressBookView.SetSearchTextByLocalizationKey("STRING_AddressBook_GlobalSearch_Title");
            addressBookDetailAreaProfileController.EnableEmptyProfileUI(ActiveTab.Search);
        }
    }
}
