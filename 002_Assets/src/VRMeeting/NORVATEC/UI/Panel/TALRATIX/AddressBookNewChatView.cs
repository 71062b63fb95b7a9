/*
 * Switches the address book panel between its chat list state and the new-chat state by toggling
 * serialized UI roots through AddressBookCommonUtils. EnableStartAChatUI takes a nearby-people
 * count and an organization flag to decide which right-hand sections appear. DisableStartAChatUI
 * reverses the switch, and ChangeLanguage refreshes the back-button title.
 */
using UnityEngine;
using UnityEngine.UI;

using UniRx;
using VRMeeting.Menu.InteractionMenu;

using VRMeeting.Events.NORVATEC;
using TMPro;
using VRMeeting.AddressBook;
using VRMeeting.GraphDefineVariable;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    public class AddressBookNewChatView : MonoBehaviour
    {
        /// <summary>
        /// Chat list root: hidden when the new-chat state opens and left as it is on the way back.
        /// </summary>
        [SerializeField] private GameObject chatListUIRoot;

        [SerializeField] private GameObject newChatRoot;
        [SerializeField] private GameObject newChatBackBt;
        [SerializeField] private TextMeshProUGUI newChatBackButtonTitleText;
        [SerializeField] private GameObject topButtonBar;
        [SerializeField] private GameObject searchBar;

        [SerializeField] private GameObject rightLeftPeopAroundYouGO;
        [SerializeField] private GameObject rightRightOrganizationMembersGO;
        [SerializeField] private GameObject rightRightEmptyChatBkgLogoGO;

        [SerializeField] private GameObject rightView;
        [SerializeField] private GameObject rightChatView;
        [SerializeField] private GameObject rightChatEmpty;
        [SerializeField] private GameObject rightEmptyContact;
        [SerializeField] private GameObject rightNewChatRightRoot;
        [SerializeField] private GameObject listLoadingScreenUIRoot;

        public void ChangeLanguage()
        {
            AddressBookCommonUtils.SetText(newChatBackButtonTitleText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_New_Chat"));
        }

        #region NEW

        /// <summary>
        /// peopleAroundYou matters only as zero or nonzero: 0 shows the empty-chat logo, while 4 or
        /// 5 hides it. bPeopleHasOrganization shows or hides the organization members section. The
        /// right chat views, the top bar and the loading screen are all hidden, so only the
        /// new-chat panel remains.
        /// </summary>
        public void EnableStartAChatUI(int peopleAroundYou, bool bPeopleHasOrganization)
        {
            Debug.Log("[AddressBookNewChatView::EnableStartAChatUI]");
            //隐藏chat列表相关UI
            AddressBookCommonUtils.SetGameObjectActive(chatListUIRoot, false); //列表
            AddressBookCommonUtils.SetGameObjectActive(newChatBackBt, true); //退回按钮
            AddressBookCommonUtils.SetGameObjectActive(searchBar, true); //搜索框
            AddressBookCommonUtils.SetText(newChatBackButtonTitleText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_New_Chat"));
            AddressBookCommonUtils.SetGameObjectActive(newChatRoot, true);
            AddressBookCommonUtils.SetGameObjectActive(rightLeftPeopAroundYouGO, true);

            //我的组织人
            if (bPeopleHasOrganization)
            {
                AddressBookCommonUtils.SetGameObjectActive(rightRightOrganizationMembersGO, true);
            }
            else
            {
                AddressBookCommonUtils.SetGameObjectActive(rightRightOrganizationMembersGO, false);
            }

            if (peopleAroundYou == 0)
            {
                AddressBookCommonUtils.SetGameObjectActive(rightRightEmptyChatBkgLogoGO, true);
            }
            else
            {
                AddressBookCommonUtils.SetGameObjectActive(rightRightEmptyChatBkgLogoGO, false);
            }

            AddressBookCommonUtils.SetGameObjectActive(rightView, false);
            AddressBookCommonUtils.SetGameObjectActive(topButtonBar, false);

            AddressBookCommonUtils.SetGameObjectActive(rightEmptyContact, false);

            AddressBookCommonUtils.SetGameObjectActive(rightChatEmpty, false);

            AddressBookCommonUtils.SetGameObjectActive(rightChatView, false);
            AddressBookCommonUtils.SetGameObjectActive(listLoadingScreenUIRoot, false);
        }

        /// <summary>
        /// Hides every piece EnableStartAChatUI showed, plus rightNewChatRightRoot. It then brings
        /// back the top bar and the right view with its empty-chat placeholder. chatListUIRoot
        /// stays hidden.
        /// </summary>
        public void DisableStartAChatUI()
        {
            Debug.Log("[AddressBookNewChatView::DisableStartAChatUI]");
            AddressBookCommonUtils.SetGameObjectActive(newChatBackBt, false);
            AddressBookCommonUtils.SetGameObjectActive(searchBar, false);

            AddressBookCommonUtils.SetGameObjectActive(newChatRoot, false);
            AddressBookCommonUtils.SetGameObjectActive(rightNewChatRightRoot, false);
            AddressBookCommonUtils.SetGameObjectActive(newChatRoot, false);
            AddressBookCommonUtils.SetGameObjectActive(rightLeftPeopAroundYouGO, false);
            AddressBookCommonUtils.SetGameObjectActive(rightRightOrganizationMembersGO, false);
            AddressBookCommonUtils.SetGameObjectActive(rightRightEmptyChatBkgLogoGO, false);

            AddressBookCommonUtils.SetGameObjectActive(topButtonBar, true);
            AddressBookCommonUtils.SetGameObjectActive(rightView, true);
            AddressBookCommonUtils.SetGameObjectActive(rightChatEmpty, true);
        }

        #endregion NEW

    }
}
