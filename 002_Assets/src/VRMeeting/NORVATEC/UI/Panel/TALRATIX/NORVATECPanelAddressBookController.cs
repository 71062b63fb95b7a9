using UnityEngine;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    /// <summary>
    /// The address-book panel: which tab, chat page and right-hand view show, for the panel's parts to ask; opening the
    /// panel opens its chat tab.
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

        [SerializeField] private AddressBookChatListController addressBookChatListController;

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
            addressBookChatListController.EnableChatList();
        }
    }
}
