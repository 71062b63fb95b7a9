/*
 * Drives the detail area of an address book panel by switching which of its sub-views is visible:
 * empty placeholders, a user profile, a loading screen, a timed confirmation message, a nickname
 * editor, a member list and a chat view with its message bar and option menus. Each Enable…UI
 * method hides the other view roots, shows its own, records the choice in the address book
 * controller's static CurrentActiveRightView and calls DisableResultUI, so a pending confirmation
 * coroutine cannot fire into the new view. The tab-taking overloads first ask the controller
 * whether that tab is still the active one and drop the update if it is not. Text comes from
 * localization keys, and the Change…Language methods re-read stored state such as emptyTextKey,
 * selectedMembersNumber, rsrTargetUserName and RsrChatMute. Awake must run before the recyclable
 * chat list methods, because it is where the scroll rect and its dataset helper are looked up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PolyAndCode.UI;
using VRMeeting.Altatro.OmniInputCursor;
using SmartLocalization;
using WebSocketSharp;
using AlnoVik.Toolboxes;
using VRMeeting.Menu.InteractionMenu;
using FriendGraph;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{

public class AddressBookDetailAreaView : MonoBehaviour
{
    /// <summary>
    /// Holds the mode passed to UpdateNextButtonMode. It starts as true, which matches that
    /// method's default argument.
    /// </summary>
    private bool isCreateNewChatGroupMode = true;

    #region //===[View item]=========================================================
    [Header("AddressBookDetailAreaConfirmView")]
    [SerializeField] private GameObject confirmUIRoot;
    [SerializeField] private TextMeshProUGUI profileConfirmUIText;
    /// <summary>
    /// Slot for the single running confirmation coroutine. Every Enable…ResultUI method stops the
    /// previous one before storing a new one, and DisableResultUI stops it too. A stopped coroutine
    /// never reaches its end, so the completion callback of a replaced or cancelled message is not
    /// invoked and confirmUIRoot is left as it was.
    /// </summary>
    private IEnumerator displayResultUICoroutine;
    #endregion

    #region //===[View item]=========================================================
    [Header("AddressBookDetailAreaEditChatMemberListView")]
    [SerializeField] private GameObject memberSelectedTitle;
    [SerializeField] private TextMeshProUGUI memberSelectedTitleText;
    [SerializeField] private GameObject userChatItemMemberLPrefab;
    [SerializeField] private GameObject userChatItemMemberLSpawnRoot;
    [SerializeField] private InteractButton nextCreateButton;
    [SerializeField] private TextMeshProUGUI nextCreateButtonText;

    /// <summary>
    /// Last count given to SetEditChatMemberListSelectCount. ChangeEditChatMemberListViewLanguage
    /// reuses it so the "selected" title keeps its number after a language change.
    /// </summary>
    private int selectedMembersNumber = 0;
    #endregion


    #region //===[View item]=========================================================
    [Header("AddressBookDetailAreaEmptyView")]
    #endregion
    [SerializeField] private GameObject emptyProfileUIRoot;
    [SerializeField] private GameObject favoriteGrayout;
    [SerializeField] private TextMeshProUGUI profileEmptyText;
    [SerializeField] private Image profileLogo;

    [SerializeField] private GameObject RightEmptyGroupUI;
    [SerializeField] private GameObject RightEmptySearchUI;


    /// <summary>
    /// Localization key for the empty-profile message. SetEmptyTextKey replaces it and
    /// ChangeEmptyViewLanguage re-reads it, so a language switch keeps whichever empty message was
    /// chosen last.
    /// </summary>
    private string emptyTextKey = "STRING_AddressBook_ContacList_Detail_Empty_Title";

    #region //===[View item]=========================================================
    [Header("AddressBookDetailAreaLoadingView")]
    [SerializeField] private GameObject loadingScreenUIRoot;
    #endregion

    #region //===[View item]=========================================================
    [Header("AddressBookDetailAreaProfileView")]
    [SerializeField] private GameObject profileUIRoot;
    [SerializeField] private GameObject editNickNameUIRoot;

    [Header(" |-Avatar")]    //--- section 1 ---
    [SerializeField] private Sprite profileDefaultFullBodyAvatarSprite;
    [SerializeField] private Image profileFullBodyAvatarImage;

    [Header(" |-Names")]    //--- section 2 ---
    [SerializeField] private TextMeshProUGUI profileNickNameText;
    [SerializeField] private TextMeshProUGUI profileDisplayNameText;
    [SerializeField] private TextMeshProUGUI profileViewPreferredNameText;

    [Header(" |-Options")]    //--- section 3 ---
    [SerializeField] private GameObject profileOptionsUIRoot;
    [SerializeField] private GameObject profileOptionsButton;
    [SerializeField] private GameObject profileOptionsButtonCircle;
    [SerializeField] private GameObject profileOptionsMenu;
    // favorite switch
    [SerializeField] private GameObject switchFavoriteRoot;
    [SerializeField] private GameObject switchFavoriteON;
    [SerializeField] private GameObject switchFavoriteOFF;
    

    [Header(" |-Status & Location")]    //--- section 4 ---
    [SerializeField] private GameObject profileStatusOnlineIcon;
    [SerializeField] private GameObject profileStatusIdleIcon;
    [SerializeField] private GameObject profileStatusAwayIcon;
    [SerializeField] private GameObject profileStatusBusyIcon;
    [SerializeField] private GameObject profileStatusBRBIcon;
    [SerializeField] private GameObject profileStatusDNDIcon;
    [SerializeField] private GameObject profileStatusOfflineIcon;
    [SerializeField] private TextMeshProUGUI profileOnlineStatusText;

    [SerializeField] private GameObject profileLocationRoot;
    [SerializeField] private TextMeshProUGUI profileLocationText;


    [Header(" |-Buttons")]    //--- section 5 ---
    [SerializeField] private GameObject profileChatButton;
    [SerializeField] private GameObject profileTalkButton;
    [SerializeField] private GameObject profileBackButton;

    [SerializeField] private TextMeshProUGUI profileLoadingText;

    /// <summary>
    /// User most recently set by SetTargetUser. IsTargetUser compares against it by
    /// PreferredUsername only.
    /// </summary>
    private IUserRelationship targetUser;
    #endregion
    #region //===[View item]=========================================================
    [Header("AddressBookDetailAreaRsrChatView")]

    [Header(" |-Root RSR")]
    [SerializeField] private GameObject rightViewRoot;    // To switch view to avoid display Profile
    [SerializeField] private GameObject rsrChatContentViewUIRoot;
    [SerializeField] private GameObject rsrVerticalListViewContentRoot;
    [SerializeField] private GameObject rsrVerticalListItemPrefab;

    [Header(" |-Root")]
    [SerializeField] private GameObject rsrChatEmptyUIRoot;
    [SerializeField] private GameObject rsrChatMessageRoot;
    [SerializeField] private RectTransform rsrChatMessageRootRect;
    [SerializeField] private RectTransform rsrChatContentViewRootRect;

    [Header(" |-Common")]
    [SerializeField] private GameObject rsrJoinMeetingsBar;
    [SerializeField] private TextMeshProUGUI rsrChatContentViewTitleText;
    /// <summary>
    /// Fixed set of header avatar slots. SetRsrChatContentViewTitleHeadIcon fills as many as there
    /// are users and hides the rest.
    /// </summary>
    [SerializeField] private AddressBookUserItemController[] rsrChatContentViewTitleUserItems;
    [SerializeField] private Scrollbar rsrChatContentViewScrollBar;


    [SerializeField] private GameObject rsrChatOptionsButton;
    [SerializeField] private GameObject rsrChatOptionsButtonHighlight;

    [Header(" |-Group")]
    [SerializeField] private GameObject rsrChatGroupOptionsDropdown;

    [Header(" |-People")]
    [SerializeField] private GameObject rsrChatPeopleOptionsDropdown;
    [SerializeField] private InteractButton rsrChatOptionPeopleUnfriendButton;


    [Header(" |-Translation")]
    [SerializeField] private TextMeshProUGUI rsrChatOptionGroupProfileText;
    [SerializeField] private TextMeshProUGUI rsrChatOptionGroupInviteText;
    [SerializeField] private TextMeshProUGUI rsrChatOptionGroupMuteText;
    [SerializeField] private TextMeshProUGUI rsrChatOptionGroupEditNameText;
    [SerializeField] private TextMeshProUGUI rsrChatOptionGroupEditMembersText;
    [SerializeField] private TextMeshProUGUI rsrChatOptionGroupDeleteHistoryText;
    [SerializeField] private TextMeshProUGUI rsrChatOptionGroupUnfriendText;

    [SerializeField] private TextMeshProUGUI rsrChatOptionPeopleProfileText;
    [SerializeField] private TextMeshProUGUI rsrChatOptionPeopleMuteText;
    [SerializeField] private TextMeshProUGUI rsrChatOptionPeopleUnfriendText;
    [SerializeField] private TextMeshProUGUI rsrChatOptionPeopleDeleteHistoryText;

    [Header(" |-MessageBar")]
    [SerializeField] private TextMeshProUGUI rsrChatMessageEditBoxText;
    [SerializeField] private TextInputCursor rsrChatMessageEditBoxCursor;
    [SerializeField] private GameObject rsrChatMessageEditBoxHighlight;
    [SerializeField] private GameObject rsrChatMessageInputObject;
    [SerializeField] private GameObject rsrChatMessageAutoTestSendButtonObject;
    [SerializeField] private GameObject rsrChatMessageSendButtonObject;
    [SerializeField] private InteractButton rsrChatMessageSendButton;
    [SerializeField] private GameObject rsrChatMessageOptionButtonObject;

    [SerializeField] private GameObject rsrChatMessageBlockInputObject;//this is on side of someone who block you
    [SerializeField] private TextMeshProUGUI rsrChatMessageBlockInputText;

    [SerializeField] private GameObject rsrChatMessageOptionsRoot;
    [SerializeField] private GameObject rsrChatMuteOptionsRoot;
    [SerializeField] private InteractButton rsrChatMessageOptionClickSendButton;
    [SerializeField] private TextMeshProUGUI rsrChatMessageOptionClickSendText;
    [SerializeField] private InteractButton rsrChatMessageOptionEnterSendButton;
    [SerializeField] private TextMeshProUGUI rsrChatMessageOptionEnterSendText;
    [SerializeField] private GameObject rsrChatMessageEmojiMenuObject;

    [SerializeField] private Color rsrChatOptionNormalColor;
    [SerializeField] private Color rsrChatOptionHighlightColor;

    /// <summary>
    /// Name kept from the last SetRsrChatMessageInputVisible(false, name) call.
    /// ChangeRsrChatViewLanguage formats it into the blocked-messaging line again after a language
    /// change.
    /// </summary>
    private string rsrTargetUserName = "";

    /// <summary>
    /// Maps each id given to addRsrVerticalListItem to its spawned row. CleanRsrListContentView
    /// destroys every row in it and clears it.
    /// </summary>
    private Dictionary<string, GameObject> idAndRsristItemDictionary = new Dictionary<string, GameObject>();

    /// <summary>
    /// Three width pairs for rightViewRoot's LayoutElement: 400 for chat, 200 for member selection
    /// and 315 for the normal view. Min and preferred are equal in each pair, so the layout gets
    /// one fixed width per mode.
    /// </summary>
    private const float normalRightViewPredefinedMinWidth = 315f;
    private const float normalRightViewPredefinedPreferredWidth = 315f;

    private const float selectChatMembersRightViewMinWidth = 200f;
    private const float selectChatMembersRightViewPreferredWidth = 200f;

    private const float chatListRightViewMinWidth = 400f;
    private const float chatListRightViewPreferredWidth = 400f;

    /// <summary>
    /// Backing value for RsrChatMute. It decides whether the mute option shows the Mute or the
    /// Unmute label.
    /// </summary>
    private bool rsrChatMute = false;
    #endregion


    #region //===[View item]=========================================================
    [Header("AddressBookDetailAreaUsersListView . AddressBookDetailAreaCreateTagView")]
    [SerializeField] private GameObject groupNameText;
    [SerializeField] private TextMeshProUGUI enterTagNameFieldPlaceHolderText;
    [SerializeField] private TMP_InputField enterTagNameFieldNameText;
    [SerializeField] private TextMeshProUGUI tagNameErrorText;
    [SerializeField] private TextMeshProUGUI tagNameLengthText;
    [SerializeField] private GameObject editGroupNameButton;
    [SerializeField] private GameObject enterGroupNameButton;
    [SerializeField] private GameObject editGroupNameInputRoot;

    /// <summary>
    /// Last tag name written to the input field. Its Length is the first number of the "n/max"
    /// counter, for example "4/20" for a four-letter name.
    /// </summary>
    private string tagNameCache = "";
    /// <summary>
    /// Localization key of the current tag name error. An empty key means the error text is cleared
    /// rather than looked up.
    /// </summary>
    private string tagNameErrorKey = "";
    /// <summary>
    /// Upper bound shown as the second number of the tag name counter. It defaults to 20 and is
    /// changed by SetMaxTagNameLength.
    /// </summary>
    private int maxCreateTagNameLength = 20;

    /// <summary>
    /// Every member row spawned by AddChatGroupMemberItem is appended here.
    /// </summary>
    private List<GameObject> friendGameObjectList = new List<GameObject>();

    /// <summary>
    /// Filled in Awake from the chat content root's children; together with _recycleDatasetHelper
    /// it backs the recyclable chat message list.
    /// </summary>
    private PolyAndCode.UI.RecyclableScrollRect _recyclableScrollRect;
    private AddressBookRsrRecycleListDatasetHelper _recycleDatasetHelper;

    #region //===[View item]=========================================================
    [Header("AddressBookDetailAreaView")]
    private int iconNumberInGroup = 8;

    #endregion



    /// <summary>
    /// Flag stored by UpdateCreateTagButtonText.
    /// </summary>
    private bool isEditGroupChatName = false;

#endregion

    #region //===[View item]=========================================================
    [Header("AddressBookDetailAreaUsersListView")]
    [SerializeField] private GameObject userListViewUIRoot;
    [SerializeField] private GameObject topBackButton;
    [SerializeField] private TextMeshProUGUI userListViewTitleText;
    [SerializeField] private AddressBookUserItemController[] userListViewTitleUserItems;
    [SerializeField] private GameObject userListItemSpawnRoot;
    [SerializeField] private GameObject userLabelItemPrefab;
    [SerializeField] private TextMeshProUGUI addUserItemText;
    [SerializeField] private InteractButton userListBackButton;
    [SerializeField] private TextMeshProUGUI userListBackButtonText;

    
    [SerializeField] private TextMeshProUGUI groupMemberNumberText;
    [SerializeField] private TextMeshProUGUI groupMemberText;

    [SerializeField] private GameObject controlButtonsUIRoot;
    [SerializeField] private GameObject inviteButton;
    [SerializeField] private GameObject cancelInviteButton;
    [SerializeField] private GameObject messageButton;
    [SerializeField] private GameObject privateTalkButton;

    [SerializeField] private GameObject chatRoomDetailOptionsButton;
    [SerializeField] private GameObject chatRoomDetailOptionsMenu;
    
    [SerializeField] private TextMeshProUGUI chatRoomDetailOptionsMenuEditButtonText;
    [SerializeField] private TextMeshProUGUI chatRoomDetailOptionsMenuLeaveButtonText;
    [SerializeField] private TextMeshProUGUI optionsMenuDeleteButtonText;

    [SerializeField] private GameObject optionsMenuEditButton;
    [SerializeField] private GameObject optionsMenuLeaveButton;
    
    [SerializeField] private GameObject optionsMenuDeleteButton;

    #endregion

    private readonly object rightViewLock = new object();
    public void ChangeConfirmViewLanguage()
    {

    }
    /// <summary>
    /// Shows the sent-friend-request message for 2 seconds through DisplayConfirmUI, then calls
    /// completedCallback. The stop-then-start pattern, shared by the five methods below, replaces
    /// any message still on screen; the replaced message's callback is dropped.
    /// </summary>
    public void EnableSentFriendRequestResultUI(Action completedCallback)
    {
        if (displayResultUICoroutine != null)
        {
            StopCoroutine(displayResultUICoroutine);
            displayResultUICoroutine = null;
        }
        // The localized text is resolved now, so a language change during the 2 seconds does not
        // alter the message.
        displayResultUICoroutine = DisplayConfirmUI(2, LanguageManager.Instance.GetTextValue("STRING_AddressBook_AddFriend_Confirm_Title"), completedCallback);
        StartCoroutine(displayResultUICoroutine);
    }

    public void EnableAcceptFriendRequestResultUI(Action completedCallback)
    {
        if (displayResultUICoroutine != null)
        {
            StopCoroutine(displayResultUICoroutine);
            displayResultUICoroutine = null;
        }
        displayResultUICoroutine = DisplayConfirmUI(2, LanguageManager.Instance.GetTextValue("STRING_AddressBook_ContacList_AddFriend_Request_Accepted_Confirm_Title"), completedCallback);
        StartCoroutine(displayResultUICoroutine);
    }

    public void EnableCreateGroupChatRequestResultUI(Action completedCallback)
    {
        if (displayResultUICoroutine != null)
        {
            StopCoroutine(displayResultUICoroutine);
            displayResultUICoroutine = null;
        }
        string infoString = LanguageManager.Instance.GetTextValue("STRING_AddressBook_CreatedGroup_Confirm_Title");
        displayResultUICoroutine = DisplayConfirmUI(2, infoString, completedCallback);
        StartCoroutine(displayResultUICoroutine);
    }
    /// <summary>
    /// Same two-second confirmation flow, but the localized template is formatted with senderName
    /// as argument {0} and groupChatName as argument {1}.
    /// </summary>
    public void EnableEditGroupChatNameRequestResultUI(string senderName, string groupChatName, Action completedCallback)
    {

        if (displayResultUICoroutine != null)
        {
            StopCoroutine(displayResultUICoroutine);
            displayResultUICoroutine = null;
        }
        string infoString = string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Group_NameUpdated_Confirm_Title"), senderName, groupChatName);
        displayResultUICoroutine = DisplayConfirmUI(2, infoString, completedCallback);
        StartCoroutine(displayResultUICoroutine);
    }

    public void EnableIviteGroupChatMemberRequestResultUI(Action completedCallback)
    {
        if (displayResultUICoroutine != null)
        {
            StopCoroutine(displayResultUICoroutine);
            displayResultUICoroutine = null;
        }
        string infoString = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_AddMember_Confirm_Title");
        displayResultUICoroutine = DisplayConfirmUI(2, infoString, completedCallback);
        StartCoroutine(displayResultUICoroutine);
    }

    public void EnableRemoveGroupChatMemberRequestResultUI(Action completedCallback)
    {
        if (displayResultUICoroutine != null)
        {
            StopCoroutine(displayResultUICoroutine);
            displayResultUICoroutine = null;
        }
        // The confirmation is shown with empty text: the confirm root still appears for 2 seconds
        // and the callback still runs afterwards.
        string infoString = "";
        displayResultUICoroutine = DisplayConfirmUI(2, infoString, completedCallback);
        StartCoroutine(displayResultUICoroutine);
    }

    /// <summary>
    /// Coroutine body of every confirmation. Up to the yield it runs inside StartCoroutine, so the
    /// empty, profile, loading and chat roots are hidden in the same frame. It then shows
    /// confirmUIRoot for `second` seconds, hides it and invokes the callback. It does not change
    /// CurrentActiveRightView, and it leaves the group-empty, search-empty and nickname roots as
    /// they were.
    /// </summary>
    private IEnumerator DisplayConfirmUI(float second, string info, Action completedCallback = null)
    {
        SetGameObjectActive(emptyProfileUIRoot, false);
        SetGameObjectActive(profileUIRoot, false);
        SetGameObjectActive(loadingScreenUIRoot, false);
        
        SetGameObjectActive(rsrChatContentViewUIRoot, false);

        if (profileConfirmUIText != null)
        {
            profileConfirmUIText.text = info;
        }

        SetGameObjectActive(confirmUIRoot, true);
        // WaitForSeconds counts scaled time, so the message stays up longer, or indefinitely, when
        // Time.timeScale is reduced or set to 0.
        yield return new WaitForSeconds(second);

        SetGameObjectActive(confirmUIRoot, false);
        // This line is reached only when the coroutine was not stopped first by a newer message or
        // by DisableResultUI.
        completedCallback?.Invoke();
    }
    public void ChangeEditChatMemberListViewLanguage()
    {
        // The localized template receives selectedMembersNumber as its first format argument, so
        // this rebuilds the title from the stored count rather than from a new value.
        string memberSelectedTitleString = string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Group_Members_Selected"), selectedMembersNumber);
        SetText(memberSelectedTitleText, memberSelectedTitleString);
        SetText(nextCreateButtonText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Select_Members_Next_Btn"));
    }

    /// <summary>
    /// Creates a selected-member row under the spawn root and moves it to the first sibling
    /// position, so the newest row comes first in the layout order. It returns null when no prefab
    /// is assigned, so callers must check the result before filling the row.
    /// </summary>
    public GameObject AddUserChatItemMemberL(IUser friend)
    {
        if (userChatItemMemberLPrefab != null)
        {
            var selectedMemberItem = GameObject.Instantiate(userChatItemMemberLPrefab, userChatItemMemberLSpawnRoot.transform);
            selectedMemberItem.transform.SetAsFirstSibling();
            return selectedMemberItem;
        }
        else
        {
            return null;
        }
    }
    public void UpdateNextButtonMode(bool isCreateGroupChat = true)
    {
        isCreateNewChatGroupMode = isCreateGroupChat;
    }

    /// <summary>
    /// Calls SetBtnEnable only when the state actually changes. Unlike SetButtonInteractable, it
    /// leaves the button's collider untouched.
    /// </summary>
    public void SetGroupNextButtonInteractable(bool value)
    {
        if (nextCreateButton != null && nextCreateButton.IsEnable != value)
        {
            nextCreateButton.SetBtnEnable(value);
        }
    }

    /// <summary>
    /// Stores the count first so later language changes reuse it, then rewrites the title. For
    /// example, a value of 3 is passed as argument {0} of the localized template.
    /// </summary>
    public void SetEditChatMemberListSelectCount(int value)
    {
        selectedMembersNumber = value;
        string memberSelectedTitleString = string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Group_Members_Selected"), selectedMembersNumber);
        SetText(memberSelectedTitleText, memberSelectedTitleString);
    }

    /// <summary>
    /// Null-tolerant text setters. An unassigned inspector reference is skipped silently instead of
    /// throwing, which is why most language methods can run on partly wired prefabs.
    /// </summary>
    private void SetText(TextMeshProUGUI targetText, string value)
    {
        if (targetText != null)
        {
            targetText.SetText(value);
        }
    }

    private void SetText(TMP_InputField targetInputField, string value)
    {
        if (targetInputField != null)
        {
            targetInputField.text = value;
        }
    }

    public void ChangeEmptyViewLanguage()
    {
        SetText(profileEmptyText, LanguageManager.Instance.GetTextValue(emptyTextKey));
    }

    /// <summary>
    /// The default argument equals the field's initial key, so calling this with no argument
    /// restores the standard empty message. EnableEmptyProfileUI relies on that.
    /// </summary>
    public void SetEmptyTextKey(string theKey = "STRING_AddressBook_ContacList_Detail_Empty_Title")
    {
        emptyTextKey = theKey;
        SetText(profileEmptyText, LanguageManager.Instance.GetTextValue(emptyTextKey));
    }

    public void ChangeLoadingViewLanguage()
    {

    }
    /// <summary>
    /// targetUser is dereferenced without a check, so SetTargetUser must be called first. The match
    /// is on PreferredUsername alone, by string equality, so two relationships with the same
    /// preferred username count as the same user, and two null names also match.
    /// </summary>
    private bool IsTargetUser(IUserRelationship user)
    {
        if (targetUser.PreferredUsername != user.PreferredUsername)
        {
            return false;
        }
        return true;
    }

    public void ChangeProfileViewLanguage()
    {

    }

    /// <summary>
    /// Toggles the avatar image's GameObject. profileFullBodyAvatarImage must be assigned, because
    /// .gameObject is read before the null-tolerant helper gets it.
    /// </summary>
    public void EnableDefaultAvatarImage()
    {
        SetGameObjectActive(profileFullBodyAvatarImage.gameObject, true);
    }

    public void DisableDefaultAvatarImage()
    {
        SetGameObjectActive(profileFullBodyAvatarImage.gameObject, false);
    }

    /// <summary>
    /// Writes the nickname without touching its visibility. SetProfileUser is the path that hides
    /// the label when the nickname is empty.
    /// </summary>
    public void SetProfileUserNickName(string nickName)
    {
        profileNickNameText.text = nickName;
    }

    /// <summary>
    /// Fills the profile header. The nickname label is shown only for a non-empty nickname. Display
    /// and preferred names are written as given. For the avatar, the supplied sprite wins, then the
    /// default sprite. If both are missing, the image keeps the sprite of the previously shown
    /// user.
    /// </summary>
    public void SetProfileUser(string nickName, string displayName, string preferredName, Sprite fullBodyAvatarSprite)
    {
        if (!string.IsNullOrEmpty(nickName))
        {
            SetGameObjectActive(profileNickNameText.gameObject, true);
            profileNickNameText.text = nickName;
        }
        else
        {
            SetGameObjectActive(profileNickNameText.gameObject, false);
        }

        if (profileDisplayNameText != null)
        {
            profileDisplayNameText.text = displayName;
        }

        if (profileViewPreferredNameText != null)
        {
            profileViewPreferredNameText.text = preferredName;
        }

        if (profileFullBodyAvatarImage != null)
        {
            if (fullBodyAvatarSprite != null)
            {
                profileFullBodyAvatarImage.sprite = fullBodyAvatarSprite;
            }
            else
            {
                if (profileDefaultFullBodyAvatarSprite != null)
                {
                    profileFullBodyAvatarImage.sprite = profileDefaultFullBodyAvatarSprite;
                }
            }
        }
    }

    public void EnableProfilePrivateTalkButton()
    {
        SetGameObjectActive(profileTalkButton, true);
    }

    /// <summary>
    /// Shows only the options button. The menu's current state is left as is.
    /// </summary>
    public void EnableUserProfileOptionsUIRoot()
    {
        // Enable if the target profile is a friend of mine.
        SetGameObjectActive(profileOptionsButton, true);

    }

    /// <summary>
    /// Hides both the options button and its menu.
    /// </summary>
    public void DisableUserProfileOptionsUIRoot()
    {
        // Disable if the target profile is not a friend of mine.
        SetGameObjectActive(profileOptionsButton, false);
        SetGameObjectActive(profileOptionsMenu, false);
    }

    /// <summary>
    /// Closes the menu and leaves the button visible.
    /// </summary>
    public void EnableUserProfileOptionsButton()
    {
        SetGameObjectActive(profileOptionsMenu, false);
        SetGameObjectActive(profileOptionsButton, true);

    }

    /// <summary>
    /// Despite the pairing with EnableUserProfileOptionsButton, this opens the menu and hides the
    /// button.
    /// </summary>
    public void DisableUserProfileOptionsButton()
    {
        SetGameObjectActive(profileOptionsMenu, true);
        SetGameObjectActive(profileOptionsButton, false);

    }

    /// <summary>
    /// Shows the favorite switch with exactly one of its ON and OFF states active, chosen by
    /// isFavorite.
    /// </summary>
    public void EnableFavoriteSwitch(bool isFavorite)
    {
        SetGameObjectActive(switchFavoriteRoot, true);
        SetGameObjectActive(switchFavoriteON, isFavorite);
        SetGameObjectActive(switchFavoriteOFF, !isFavorite);
        
    }

    public void DisableFavoriteSwitch()
    {
        SetGameObjectActive(switchFavoriteRoot, false);
    }

    /// <summary>
    /// Open state: the menu, the button and the highlight circle are all shown.
    /// DisableUserProfileOptionsMenu reverses the menu and the circle but keeps the button.
    /// </summary>
    public void EnableUserProfileOptionsMenu()
    {
        SetGameObjectActive(profileOptionsMenu, true);
        SetGameObjectActive(profileOptionsButton, true);
        SetGameObjectActive(profileOptionsButtonCircle, true);
    }

    public void DisableUserProfileOptionsMenu()
    {
        SetGameObjectActive(profileOptionsMenu, false);
        SetGameObjectActive(profileOptionsButton, true);
        SetGameObjectActive(profileOptionsButtonCircle, false);
    }

    public void EnableProfileBackButton()
    {
        SetGameObjectActive(profileBackButton, true);
    }

    public void DisableProfileBackButton()
    {
        SetGameObjectActive(profileBackButton, false);
    }

    /// <summary>
    /// Hides all seven status icons, then shows one. At most one icon is ever active after a call.
    /// Any value without its own case, such as the Unknown passed by SetStatusUnknown, falls to
    /// default and shows the offline icon.
    /// </summary>
    private void UpdateStatusIcon(ProfileStatus status)
    {
        SetGameObjectActive(profileStatusOnlineIcon, false);
        SetGameObjectActive(profileStatusIdleIcon, false);
        SetGameObjectActive(profileStatusAwayIcon, false);
        SetGameObjectActive(profileStatusBRBIcon, false);
        SetGameObjectActive(profileStatusBusyIcon, false);
        SetGameObjectActive(profileStatusDNDIcon, false);
        SetGameObjectActive(profileStatusOfflineIcon, false);

        switch (status)
        {
            case ProfileStatus.Online:
                {
                    SetGameObjectActive(profileStatusOnlineIcon, true);
                }
                break;

            case ProfileStatus.Idle:
                {
                    SetGameObjectActive(profileStatusIdleIcon, true);
                }
                break;

            case ProfileStatus.Away:
                {
                    SetGameObjectActive(profileStatusAwayIcon, true);
                }
                break;

            case ProfileStatus.BRB:
                {
                    SetGameObjectActive(profileStatusBRBIcon, true);
                }
                break;

            case ProfileStatus.Busy:
                {
                    SetGameObjectActive(profileStatusBusyIcon, true);
                }
                break;

            case ProfileStatus.DND:
                {
                    SetGameObjectActive(profileStatusDNDIcon, true);
                }
                break;

            case ProfileStatus.Offline:
                {
                    SetGameObjectActive(profileStatusOfflineIcon, true);
                }
                break;

            default:
                {
                    SetGameObjectActive(profileStatusOfflineIcon, true);
                }
                break;
        }
    }

    /// <summary>
    /// Each status setter writes the label and then the icon. Online, Offline, Busy, BRB and DND
    /// labels come from localization keys, while Away, Idle and Unknown write fixed English text
    /// that a language change does not alter.
    /// </summary>
    public void SetStatusOnline()
    {
        profileOnlineStatusText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Filter_Online");
        UpdateStatusIcon(ProfileStatus.Online);
    }

    public void SetStatusOffline()
    {
        profileOnlineStatusText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_UserProfile_Status_Offline");
        UpdateStatusIcon(ProfileStatus.Offline);
    }

    public void SetStatusAway()
    {
        profileOnlineStatusText.text = "Away";
        UpdateStatusIcon(ProfileStatus.Away);
    }

    public void SetStatusBusy()
    {
        profileOnlineStatusText.text = LanguageManager.Instance.GetTextValue("STRING_PersonalOffice_OwnerStatus_Busy");
        UpdateStatusIcon(ProfileStatus.Busy);
    }

    public void SetStatusIdle()
    {
        profileOnlineStatusText.text = "Idle";
        UpdateStatusIcon(ProfileStatus.Idle);
    }

    public void SetStatusBeRightBack()
    {
        profileOnlineStatusText.text = LanguageManager.Instance.GetTextValue("STRING_BtnHint_SyncMenu_Brb");
        UpdateStatusIcon(ProfileStatus.BRB);
    }

    public void SetStatusDoNotDistrub()
    {
        profileOnlineStatusText.text = LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_Privacy_DoNotDisturb");
        UpdateStatusIcon(ProfileStatus.DND);
    }

    /// <summary>
    /// The label reads "Unknown!!!" while the icon, through UpdateStatusIcon's default case, is the
    /// offline one.
    /// </summary>
    public void SetStatusUnknown()
    {
        profileOnlineStatusText.text = "Unknown!!!";
        UpdateStatusIcon(ProfileStatus.Unknown);
    }

    public void SetProfileChatButtonInteractable(bool value)
    {
        SetButtonInteractable(profileChatButton, value);
    }

    public void DisableProfilePrivateTalkButton()
    {
        SetGameObjectActive(profileTalkButton, false);
    }


    /// <summary>
    /// Looks up the InteractButton on the object and sets both its enabled state and its collider.
    /// An object without the component is ignored.
    /// </summary>
    private void SetButtonInteractable(GameObject obj, bool value)
    {
        if (obj != null)
        {
            var btn = obj.GetComponent<InteractButton>();
            if (btn != null)
            {
                btn.SetBtnEnable(value);
                btn.SetColliderEnable(value);
            }
        }
    }
    /// <summary>
    /// Same as the GameObject overload, for callers that already hold the InteractButton.
    /// </summary>
    private void SetButtonInteractable(InteractButton theButton, bool value)
    {
        if (theButton != null)
        {
            theButton.SetBtnEnable(value);
            theButton.SetColliderEnable(value);
           
        }
    }

    /// <summary>
    /// Expects "kind|spaceName". The location row is hidden for null or empty input, for exactly
    /// "unknown|", or when the text field is unassigned. "inspace…|Lobby" becomes the localized
    /// at-someone's-space text with "Lobby" inserted. "athome_…|x" becomes the localized at-home
    /// text. Anything else is shown raw: "athome_1|" splits into ["athome_1", ""], its space name
    /// is empty, and the text shown is "athome_1|".
    /// </summary>
    public void SetLocationInfo(string locationInfo)
    {
        if (locationInfo.IsNullOrEmpty() || locationInfo.Equals("unknown|") || profileLocationText == null)
        {
            EnableLocationInfo(false);
            return;
        }
        else
        {
            EnableLocationInfo(true);
        }

        string spaceName = null;
        // Only the second piece after the first '|' is used. With no '|', spaceName stays null,
        // and the WebSocketSharp IsNullOrEmpty extension below treats null as empty.
        string[] listSplit = locationInfo.Split('|');
        if (listSplit.Length > 1)
        {
            spaceName = listSplit[1];
        }

        if (locationInfo.Equals(""))
        {
            profileLocationText.text = "";
            return;
        }
        else if (locationInfo.StartsWith("inspace") && !spaceName.IsNullOrEmpty())
        {
            profileLocationText.text = string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Location_Info_At_Someone_Space"), spaceName);
            return;
        }
        else if (locationInfo.StartsWith("athome_") && !spaceName.IsNullOrEmpty())
        {
            profileLocationText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Location_Info_At_Home");
            return;
        }

        profileLocationText.text = locationInfo;
    }

    public void EnableLocationInfo(bool enable)
    {
        SetGameObjectActive(profileLocationRoot, enable);
    }
    #region //-- Function for profile option.
    /// <summary>
    /// Reads activeSelf, the menu's own flag, so it can report true even while a parent object is
    /// hidden. An unassigned menu is logged and counts as closed.
    /// </summary>
    public bool IsProfileOptionsMenuOpened()
    {
        if (profileOptionsMenu == null)
        {
            Debug.Log("[AddressBookDetailAreaView::IsProfileOptionsMenuOpened] profileOptionsMenu is null.");
            return false;
        }
        return profileOptionsMenu.gameObject.activeSelf;
    }
    #endregion

    public void SetTargetUser(IUserRelationship user)
    {
        targetUser = user;
    }

    //=== For Room Service
    public bool RsrChatMute
    {
        get
        {
            return rsrChatMute;
        }
        set
        {
            rsrChatMute = value;
        }
    }

    /// <summary>
    /// The label names the action, not the state: when muted, both the people and group options
    /// read Unmute, otherwise Mute.
    /// </summary>
    private void ChangeRsrChatViewMuteOptionLanguage()
    {
        if (RsrChatMute)
        {
            SetText(rsrChatOptionPeopleMuteText, LanguageManager.Instance.GetTextValue("STRING_HostControl_BtnHint_Unmute"));
            SetText(rsrChatOptionGroupMuteText, LanguageManager.Instance.GetTextValue("STRING_HostControl_BtnHint_Unmute"));
        }
        else
        {
            SetText(rsrChatOptionPeopleMuteText, LanguageManager.Instance.GetTextValue("STRING_HostControl_BtnHint_Mute"));
            SetText(rsrChatOptionGroupMuteText, LanguageManager.Instance.GetTextValue("STRING_HostControl_BtnHint_Mute"));
        }
    }
    public void ChangeDetailAreaRsrVerticalListLanguage()
    {

    }

    //==Temporarily for testing==//
    public GameObject addRsrVerticalListItem(string id)
    {
        // Spawns a row under the vertical list content, fills it with placeholder texts built from
        // the id, and registers it. Dictionary.Add throws on a duplicate id; the row has already
        // been instantiated by then and remains in the scene without being tracked.
        GameObject tmpVerticalListItem = GameObject.Instantiate(rsrVerticalListItemPrefab, rsrVerticalListViewContentRoot.transform);
        AddressBookExampleListItemView theRsrVerticalListItemView = tmpVerticalListItem.GetComponent<AddressBookExampleListItemView>();

        theRsrVerticalListItemView.ShowStatusIcon(false);
        theRsrVerticalListItemView.ShowAvatarIcon(true);
        theRsrVerticalListItemView.SetNameText("Name: " + id);
        theRsrVerticalListItemView.SetIdText("Id: " + id);
        theRsrVerticalListItemView.SetLocationText("Location: ");
        theRsrVerticalListItemView.SetCountText("Count: ");
        theRsrVerticalListItemView.ShowLocationIcon(false);

        idAndRsristItemDictionary.Add(id.ToString(), tmpVerticalListItem);

        tmpVerticalListItem.SetActive(true);
        return tmpVerticalListItem;
    }
    #region // Show on Vertical List
    /// <summary>
    /// Toggles the chat content root directly. Unlike EnableChatViewUI, it neither hides the other
    /// views nor updates CurrentActiveRightView.
    /// </summary>
    public void ShowRsrVerticalList(bool bShow)
    {
        AddressBookCommonUtils.SetGameObjectActive(rsrChatContentViewUIRoot, bShow);
    }

    /// <summary>
    /// Returns the row registered for id, or null when addRsrVerticalListItem never added it or
    /// CleanRsrListContentView has cleared it.
    /// </summary>
    public GameObject GetRsrListItemGameObject(string id)
    {
        if (idAndRsristItemDictionary.ContainsKey(id))
        {
            return idAndRsristItemDictionary[id];
        }
        return null;
    }
    #endregion // Show on Vertical List

    #region RSR usage
    /// <summary>
    /// The true argument lets GetComponentInChildren find the scroll rect even on inactive
    /// children, so this works while the chat view starts hidden. rsrChatContentViewUIRoot must be
    /// assigned, or Awake throws before either field is set.
    /// </summary>
    private void Awake()
    {
        _recyclableScrollRect = rsrChatContentViewUIRoot.GetComponentInChildren<PolyAndCode.UI.RecyclableScrollRect>(true);
        _recycleDatasetHelper = rsrChatContentViewUIRoot.GetComponent<AddressBookRsrRecycleListDatasetHelper>();
        Debug.Log(string.Format("[AddressBookDetailAreaRsrChatView::Awake] _recyclableScrollRect={0}", _recyclableScrollRect));
        Debug.Log(string.Format("[AddressBookDetailAreaRsrChatView::Awake] _recycleDatasetHelper={0}", _recycleDatasetHelper));
    }

    /// <summary>
    /// True only when Awake found both the scroll rect and the dataset helper.
    /// CleanRsrListContentView checks this before touching the list.
    /// </summary>
    public bool IsRsrRecycleScrollRect()
    {
        return ((_recyclableScrollRect != null) && (_recycleDatasetHelper != null));
    }
    public RecyclableScrollRect GetRsrRecycleScrollRect()
    {
        return _recyclableScrollRect;
    }
    public AddressBookRsrRecycleListDatasetHelper GetRsrRecycleDatasetHelper()
    {
        return _recycleDatasetHelper;
    }
    #endregion

    /// <summary>
    /// Passes straight through to the scroll rect without a null check, so it needs Awake to have
    /// found one.
    /// </summary>
    public void RefreshRsrChatData(PolyAndCode.UI.RecyclingSystem.AppendMode appendMode, Action OnRefreshCompletedCallback)
    {
        _recyclableScrollRect.RefreshData(appendMode, OnRefreshCompletedCallback);
    }

    public void ChangeRsrChatViewLanguage()
    {
        SetText(rsrChatOptionPeopleProfileText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_ViewProfile"));
        SetText(rsrChatOptionPeopleUnfriendText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Unfriend_Btn"));
        SetText(rsrChatOptionPeopleDeleteHistoryText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Delete_Chat"));

        SetText(rsrChatOptionGroupProfileText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Detail_View_Details"));
        SetText(rsrChatOptionGroupInviteText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Invite_Btn"));
        SetText(rsrChatOptionGroupEditNameText, LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Group_Option_Menu_Edit_Group_Name"));
        SetText(rsrChatOptionGroupEditMembersText, LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Group_Option_Menu_Edit_Group_Members"));
        SetText(rsrChatOptionGroupDeleteHistoryText, LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Option_Delete_Chat_History"));
        SetText(rsrChatOptionGroupUnfriendText, LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Group_Option_Menu_Leave"));

        SetText(rsrChatMessageOptionClickSendText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Option_ClickSend"));
        SetText(rsrChatMessageOptionEnterSendText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Option_PressSend"));

        var stringForBlockedMessaging = string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_TexttoStranger"), rsrTargetUserName);
        SetText(rsrChatMessageBlockInputText, stringForBlockedMessaging);

        ChangeRsrChatViewMuteOptionLanguage();
    }

    /// <summary>
    /// First destroys every row created by addRsrVerticalListItem and clears their index. Then,
    /// only if the recyclable list exists and is initialized, it gives the dataset helper an empty
    /// note list and reloads the scroll rect from it. Destroy takes effect at the end of the frame,
    /// so the rows remain visible until then.
    /// </summary>
    public void CleanRsrListContentView()
    {
        foreach (var itemObject in idAndRsristItemDictionary.Values)
        {
            GameObject.Destroy(itemObject);
        }
        idAndRsristItemDictionary.Clear();
        if (IsRsrRecycleScrollRect() && _recyclableScrollRect.IsInitialized)
        {
            _recycleDatasetHelper.UpdateList(null, new List<INote>());
            _recyclableScrollRect.ReloadData(_recycleDatasetHelper, null, 5);
        }
    }

    public void SetRsrChatContentViewTitle(string title)
    {
        if (rsrChatContentViewTitleText != null)
        {
            rsrChatContentViewTitleText.text = title;
        }
    }

    /// <summary>
    /// showNum is the smaller of slot count and user count. Each visible slot gets
    /// SetPreferredWidthSmall(showNum), and extra slots are hidden. With 4 slots and 5 users, slots
    /// 0, 1 and 3 get users 0, 1 and 3, while slot 2 is shown but not given a user. With 4 slots
    /// and 3 users, slots 0–2 get users 0–2 and slot 3 is hidden. A null list leaves the slots
    /// unchanged.
    /// </summary>
    public void SetRsrChatContentViewTitleHeadIcon(List<IUserRelationship> users)
    {
        if (users == null)
        {
            return;
        }
        int showNum = Math.Min(rsrChatContentViewTitleUserItems.Length, users.Count);
        for (int i = 0; i < rsrChatContentViewTitleUserItems.Length; ++i)
        {
            if (i < showNum)
            {
                rsrChatContentViewTitleUserItems[i].gameObject.SetActive(true);
                rsrChatContentViewTitleUserItems[i].SetPreferredWidthSmall(showNum);
                // Index 2 is skipped only when there are more than three users, so that slot keeps
                // whatever SetUser gave it earlier.
                if (i == 2 && users.Count > 3)
                {
                    continue;
                }
                rsrChatContentViewTitleUserItems[i].SetUser(users[i]);
            }
            else
            {
                rsrChatContentViewTitleUserItems[i].gameObject.SetActive(false);
            }
        }
    }

    public void ScrollToLatestRsrChatMessage()
    {
        StartCoroutine(ScrollToLatestRsrChatMessageCoroutine());
    }

    /// <summary>
    /// After 0.5 seconds of scaled time, sets the scrollbar to value 0. Each call starts its own
    /// untracked coroutine, so rapid calls each apply their own reset.
    /// </summary>
    private IEnumerator ScrollToLatestRsrChatMessageCoroutine()
    {
        yield return new WaitForSeconds(0.5f);
        if (rsrChatContentViewScrollBar != null)
        {
            rsrChatContentViewScrollBar.value = 0;
        }
    }

    public void ScrollToTargetPositionRsrChatMessage(AddressBookChatMessageItemController theItem)
    {
        StartCoroutine(ScrollToTargetPositionRsrChatMessageCoroutine(theItem));
    }

    private IEnumerator ScrollToTargetPositionRsrChatMessageCoroutine(AddressBookChatMessageItemController theItem)
    {
        yield return new WaitForSeconds(0.5f);

    }

    /// <summary>
    /// Needs both dropdown references assigned. If either is missing, the result is false even when
    /// the other dropdown is open.
    /// </summary>
    public bool IsRsrChatOptionsMenuVisible()
    {
        return rsrChatPeopleOptionsDropdown != null && rsrChatGroupOptionsDropdown != null && (rsrChatPeopleOptionsDropdown.activeSelf || rsrChatGroupOptionsDropdown.activeSelf);
    }
    /// <summary>
    /// chatType is compared with the ChatType constants, so at most one dropdown opens. Any other
    /// value closes both while the options button is still highlighted. The mute label is refreshed
    /// here because RsrChatMute may have changed since the last refresh.
    /// </summary>
    public void EnableRsrChatOptionsMenu(string chatType)
    {
        SetGameObjectActive(rsrChatPeopleOptionsDropdown, chatType == ChatType.Private_Chat);
        SetGameObjectActive(rsrChatGroupOptionsDropdown, chatType == ChatType.Group_Chat);
        SetGameObjectActive(rsrChatOptionsButtonHighlight, true);
        ChangeRsrChatViewMuteOptionLanguage();
    }
    public void DisableRsrChatOptionsMenu()
    {
        SetGameObjectActive(rsrChatPeopleOptionsDropdown, false);
        SetGameObjectActive(rsrChatGroupOptionsDropdown, false);
        SetGameObjectActive(rsrChatOptionsButtonHighlight, false);
    }

    public void SetRsrPeopleUnfriendOptionInteractable(bool value)
    {
        SetButtonInteractable(rsrChatOptionPeopleUnfriendButton, value);
    }

    public void SetRsrPeopleUnfriendOptionVisible(bool value)
    {
        SetButtonVisible(rsrChatOptionPeopleUnfriendButton, value);
    }

    /// <summary>
    /// The message input and the blocked-input bar are mutually exclusive. The name is stored and
    /// formatted only when input is hidden. For example, (false, "userA") shows the blocked bar
    /// with "userA" inserted into the localized line, and ChangeRsrChatViewLanguage reuses that
    /// name later.
    /// </summary>
    public void SetRsrChatMessageInputVisible(bool value, string theUserName = "")
    {
        SetGameObjectActive(rsrChatMessageInputObject, value);
        SetGameObjectActive(rsrChatMessageBlockInputObject, !value);
        if (!value)
        {
            rsrTargetUserName = theUserName;
            var stringForBlockedMessaging = string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_TexttoStranger"), rsrTargetUserName);
            SetText(rsrChatMessageBlockInputText, stringForBlockedMessaging);
        }
    }

    public void SetAutoTestSendMsgActive(bool value)
    {
        SetGameObjectActive(rsrChatMessageAutoTestSendButtonObject, value);
    }

    public void SetRsrChatMessageOptionActive(bool value)
    {
        SetGameObjectActive(rsrChatMessageOptionsRoot, value);
    }

    public void SetRsrChatMuteOptionActive(bool value)
    {
        SetGameObjectActive(rsrChatMuteOptionsRoot, value);
    }

    /// <summary>
    /// Reads activeSelf directly, so the emoji menu must be assigned, unlike the null-tolerant
    /// setters around it.
    /// </summary>
    public void ToggleRsrChatEmojiMenuActive()
    {
        SetGameObjectActive(rsrChatMessageEmojiMenuObject, !rsrChatMessageEmojiMenuObject.activeSelf);
    }

    public bool IsRsrChatMessageOptionVisible()
    {
        return rsrChatMessageOptionsRoot != null && rsrChatMessageOptionsRoot.activeSelf;
    }

    public bool IsRsrChatMuteOptionVisible()
    {
        return rsrChatMuteOptionsRoot != null && rsrChatMuteOptionsRoot.activeSelf;
    }

    public void SetRsrChatMessageSendButtonInteractable(bool value)
    {

        SetButtonInteractable(rsrChatMessageSendButton, value);


    }

    /// <summary>
    /// Marks the current send mode. Its option is highlighted and its collider is disabled, so it
    /// cannot be re-selected, while the other option stays clickable in the normal color. With
    /// isSendByEnter true, click-send is clickable and normal, and enter-send is highlighted and
    /// locked.
    /// </summary>
    public void UpdateRsrChatMessageOptionsStatus(bool isSendByEnter)
    {
        SetButtonColliderEnable(rsrChatMessageOptionClickSendButton, isSendByEnter);
        rsrChatMessageOptionClickSendText.color = !isSendByEnter ? rsrChatOptionHighlightColor : rsrChatOptionNormalColor;
        SetButtonColliderEnable(rsrChatMessageOptionEnterSendButton, !isSendByEnter);
        rsrChatMessageOptionEnterSendText.color = isSendByEnter ? rsrChatOptionHighlightColor : rsrChatOptionNormalColor;
    }

    /// <summary>
    /// Changes only visibility, through the button's GameObject. SetButtonInteractable is the one
    /// that changes the enabled state and the collider.
    /// </summary>
    private void SetButtonVisible(InteractButton theButton, bool value)
    {
        if (theButton != null)
        {
            if (theButton.gameObject.activeSelf != value)
            {
                theButton.gameObject.SetActive(value);
            }
        }
    }

    /// <summary>
    /// Touches only the collider, so the button keeps its enabled look while not receiving hits.
    /// </summary>
    private void SetButtonColliderEnable(InteractButton theButton, bool value)
    {
        if (theButton != null)
        {
            theButton.SetColliderEnable(value);
        }
    }

    /// <summary>
    /// Requires rightViewRoot to be assigned. A missing LayoutElement skips the change silently.
    /// The two methods below do the same with the member-selection and normal widths.
    /// </summary>
    public void changeRightViewLayoutWidthForChat()
    {
        LayoutElement rightViewRootLayout = rightViewRoot.GetComponent<LayoutElement>();
        if (rightViewRootLayout != null)
        {
            rightViewRootLayout.minWidth = chatListRightViewMinWidth;
            rightViewRootLayout.preferredWidth = chatListRightViewPreferredWidth;
            Debug.Log("[AddressBookDetailAreaView::changeRightViewLayoutWidthForChat]");
        }
    }

    public void changeRightViewLayoutWidthForCreateChat()
    {
        LayoutElement rightViewRootLayout = rightViewRoot.GetComponent<LayoutElement>();
        if (rightViewRootLayout != null)
        {
            rightViewRootLayout.minWidth = selectChatMembersRightViewMinWidth;
            rightViewRootLayout.preferredWidth = selectChatMembersRightViewPreferredWidth;
            Debug.Log("[AddressBookDetailAreaView::changeRightViewLayoutWidthForCreateChat]");
        }
    }

    public void changeRightViewLayoutWidthForNormal()
    {
        LayoutElement rightViewRootLayout = rightViewRoot.GetComponent<LayoutElement>();
        if (rightViewRootLayout != null)
        {
            rightViewRootLayout.minWidth = normalRightViewPredefinedMinWidth;
            rightViewRootLayout.preferredWidth = normalRightViewPredefinedPreferredWidth;

            Debug.Log("[AddressBookDetailAreaView::changeRightViewLayoutWidthForNormal]");
        }
    }
    #region //--- Edit box & Cursor ---
    /// <summary>
    /// No null check: both edit-box accessors require rsrChatMessageEditBoxText to be assigned.
    /// </summary>
    public void SetRsrChatMessageEditBoxText(string text)
    {
        rsrChatMessageEditBoxText.text = text;
    }

    public string GetRsrChatMessageEditBoxText()
    {
        return rsrChatMessageEditBoxText.text;
    }

    /// <summary>
    /// The cursor receives the current edit-box text so it can start from it. The highlight is
    /// turned on even when no cursor is assigned.
    /// </summary>
    public void EnableRsrChatMessageEditBoxCursor()
    {
        if (rsrChatMessageEditBoxCursor != null)
        {
            rsrChatMessageEditBoxCursor.EnableCursor(rsrChatMessageEditBoxText.text);
        }
        SetRsrChatMessageEditBoxHighlight(true);
    }

    public void DisableRsrChatMessageEditBoxCursor()
    {
        if (rsrChatMessageEditBoxCursor != null)
        {
            rsrChatMessageEditBoxCursor.DisableCursor();
        }
        SetRsrChatMessageEditBoxHighlight(false);
    }

    private void SetRsrChatMessageEditBoxHighlight(bool bEnable)
    {
        if (rsrChatMessageEditBoxHighlight != null)
        {
            rsrChatMessageEditBoxHighlight.SetActive(bEnable);
        }
    }
    #endregion //--- Edit box & Cursor ---

    /// <summary>
    /// Rewriting the placeholder here replaces any group name set by
    /// SetEditChatGroupNameInputFieldPlaceHolder with the localized hint. The error line is cleared
    /// when no error key is stored.
    /// </summary>
    public void ChangeCreateTagViewLanguage()
    {
        SetText(enterTagNameFieldPlaceHolderText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_SetUp_GroupName_Hint"));
        SetText(tagNameErrorText, string.IsNullOrEmpty(tagNameErrorKey) ? "" : LanguageManager.Instance.GetTextValue(tagNameErrorKey));
        SetText(groupMemberText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Group_Members_Unit"));
    }

    public void UpdateCreateTagButtonText(bool isEditGroupChatName)
    {
        this.isEditGroupChatName = isEditGroupChatName;
    }

    /// <summary>
    /// Two opposite states of four objects. In edit mode the input and the confirm button show
    /// while the name label and the edit button hide; outside edit mode it is the reverse.
    /// </summary>
    public void SetEditChatGroupNameUiMode(bool bEdit)
    {
        if (!bEdit)
        {
            SetGameObjectActive(editGroupNameButton, true);
            SetGameObjectActive(enterGroupNameButton, false);
            SetGameObjectActive(editGroupNameInputRoot, false);
            SetGameObjectActive(groupNameText, true);
        }
        else
        {
            SetGameObjectActive(editGroupNameButton, false);
            SetGameObjectActive(enterGroupNameButton, true);
            SetGameObjectActive(editGroupNameInputRoot, true);
            SetGameObjectActive(groupNameText, false);
        }
    }

    /// <summary>
    /// No null check. A later ChangeCreateTagViewLanguage call overwrites this placeholder with the
    /// localized hint.
    /// </summary>
    public void SetEditChatGroupNameInputFieldPlaceHolder(string currentGroupName)
    {
        enterTagNameFieldPlaceHolderText.text = currentGroupName;
    }

    /// <summary>
    /// Clears the cached name, the error key and the field, then rewrites the counter as "0/max",
    /// for example "0/20" with the default limit.
    /// </summary>
    public void ResetTagNameInputField()
    {
        tagNameCache = "";
        tagNameErrorKey = "";
        SetText(enterTagNameFieldNameText, "");
        SetText(tagNameLengthText, string.Format("{0}/{1}", tagNameCache.Length, maxCreateTagNameLength));
        SetText(tagNameErrorText, string.IsNullOrEmpty(tagNameErrorKey) ? "" : LanguageManager.Instance.GetTextValue(tagNameErrorKey));
    }

    /// <summary>
    /// name must not be null, because its Length feeds the counter. "Team" gives "4/20" at the
    /// default limit. The stored error key is not changed.
    /// </summary>
    public void SetTagNameToInputField(string name)
    {
        tagNameCache = name;
        SetText(enterTagNameFieldNameText, name);
        SetText(tagNameLengthText, string.Format("{0}/{1}", tagNameCache.Length, maxCreateTagNameLength));
    }

    /// <summary>
    /// Stores the key so ChangeCreateTagViewLanguage can translate it again later. Passing null or
    /// "" clears the error line.
    /// </summary>
    public void SetTagNameErrorHintText(string value)
    {
        tagNameErrorKey = value;
        SetText(tagNameErrorText, string.IsNullOrEmpty(tagNameErrorKey) ? "" : LanguageManager.Instance.GetTextValue(tagNameErrorKey));
    }

    /// <summary>
    /// Only stores the limit. The counter text shows it after the next ResetTagNameInputField or
    /// SetTagNameToInputField.
    /// </summary>
    public void SetMaxTagNameLength(int value)
    {
        maxCreateTagNameLength = value;
    }

    public void SetGroupMemberNumber(int value)
    {
        // No null check on groupMemberNumberText.
        groupMemberNumberText.text = value.ToString();
    }

    public void ChangeDetailAreaViewLanguage()
    {
        SetText(userListBackButtonText, LanguageManager.Instance.GetTextValue("STRING_BtnHint_Back"));
        SetText(addUserItemText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Add_Users_Btn"));

        SetText(chatRoomDetailOptionsMenuEditButtonText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Option_Menu_Edit"));
        SetText(chatRoomDetailOptionsMenuLeaveButtonText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Leave_Chat"));
        SetText(optionsMenuDeleteButtonText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Group_Option_Menu_Delete"));
    }

    public void SetUserListViewTitleHeadIcon(List<IUserRelationship> users)
    {
        if (users == null)
        {
            return;
        }
        // Same slot rules as SetRsrChatContentViewTitleHeadIcon, applied to the user list header:
        // width set from showNum, extra slots hidden, and slot 2 left without a new user when
        // there are more than three users.
        int showNum = Math.Min(userListViewTitleUserItems.Length, users.Count);

        for (int i = 0; i < userListViewTitleUserItems.Length; ++i)
        {
            if (i < showNum)
            {
                userListViewTitleUserItems[i].gameObject.SetActive(true);
                userListViewTitleUserItems[i].SetPreferredWidthSmall(showNum);
                if (i == 2 && users.Count > 3)
                {
                    continue;
                }
                userListViewTitleUserItems[i].SetUser(users[i]);
            }
            else
            {
                userListViewTitleUserItems[i].gameObject.SetActive(false);
            }
        }
    }

    public void SetUserListViewTitle(string title, int groupNumber)
    {
        // ("Team", 5) gives "Team(5)". A count of 0 or less shows the title alone.
        string userListTitle = (groupNumber >= 1) ? string.Format("{0}({1})", title, groupNumber.ToString()) : title;
        if (userListViewTitleText != null)
        {
            userListViewTitleText.text = userListTitle;
        }
    }

    /// <summary>
    /// The prefab must carry an AddressBookUserContactFriendItemLController, or GetComponent
    /// returns null and SetFriendItem throws. Each created row is also tracked in
    /// friendGameObjectList. It returns null when no prefab is assigned.
    /// </summary>
    public GameObject AddChatGroupMemberItem(IUserRelationship friend)
    {
        if (userLabelItemPrefab != null)
        {
            var friendItem = GameObject.Instantiate(userLabelItemPrefab, userListItemSpawnRoot.transform);
            friendItem.GetComponent<AddressBookUserContactFriendItemLController>().SetFriendItem(friend);
            friendGameObjectList.Add(friendItem);
            return friendItem;
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Like IsProfileOptionsMenuOpened, it reads the menu's own activeSelf and treats an unassigned
    /// menu as closed.
    /// </summary>
    public bool IsChatRoomDetailOptionsMenuOpened()
    {
        if (chatRoomDetailOptionsMenu == null)
        {
            Debug.Log("[AddressBookDetailAreaUsersListView::IsChatRoomDetailOptionsMenuOpened] OptionsMenu is null.");
            return false;
        }
        return chatRoomDetailOptionsMenu.gameObject.activeSelf;
    }

    public void EnableChatRoomDetailOptionsMenu()
    {
        SetGameObjectActive(chatRoomDetailOptionsMenu, true);
    }

    public void DisableChatRoomDetailOptionsMenu()
    {
        SetGameObjectActive(chatRoomDetailOptionsMenu, false);
    }

    /// <summary>
    /// Calls SetActive directly, so both menu buttons must be assigned, unlike the null-tolerant
    /// Enable… methods around them.
    /// </summary>
    public void EnableOptionsMenuLeaveButton(bool enable)
    {
        optionsMenuLeaveButton.SetActive(enable);
    }

    public void EnableOptionsMenuDeleteButton(bool enable)
    {
        optionsMenuDeleteButton.SetActive(enable);
    }

    public void EnableTopBackButton(bool enable)
    {
        SetGameObjectActive(topBackButton, enable);
    }

    public void EnableControlButtonsRoot(bool enable)
    {
        SetGameObjectActive(controlButtonsUIRoot, enable);
    }

    public void EnableMessageButton(bool enable)
    {
        SetGameObjectActive(messageButton, enable);
    }

    public void EnableInviteButton(bool enable)
    {
        SetGameObjectActive(inviteButton, enable);
    }

    public void EnableCancelInviteButton(bool enable)
    {
        SetGameObjectActive(cancelInviteButton, enable);
    }

    /// <summary>
    /// False when the invite button is unassigned as well as when it is hidden.
    /// </summary>
    public bool GetInviteButtonActiveSelf()
    {
        return GetGameObjectActiveSelf(inviteButton);
    }

    public void EnablePrivateTalkButton(bool enable)
    {
        SetGameObjectActive(privateTalkButton, enable);
    }

    void OnEnable()
    {

    }

    /// <summary>
    /// Refreshes only the confirm, empty, loading, profile and member-selection texts. The chat
    /// view, the create-tag view and the detail area list have their own methods,
    /// ChangeRsrChatViewLanguage, ChangeCreateTagViewLanguage and ChangeDetailAreaViewLanguage,
    /// which this does not call.
    /// </summary>
    public void ChangeLanguage()
    {
        ChangeConfirmViewLanguage();
        ChangeEmptyViewLanguage();
        ChangeLoadingViewLanguage();
        ChangeProfileViewLanguage();
        ChangeEditChatMemberListViewLanguage();
    }



    /// <summary>
    /// When the given tab is no longer the active one, the update is dropped with a warning. In the
    /// Chat tab nothing changes. In the Search tab the bool overload below is chosen by overload
    /// resolution and shows the empty profile. Other tabs only log.
    /// </summary>
    public void EnableEmptyProfileUI(NORVATECPanelAddressBookController.ActiveTab tab)
    {
        if (!NORVATECPanelAddressBookController.isTab(tab))
        {
            Debug.LogWarning(string.Format("[AddressBookDetailAreaView][EnableEmptyProfileUI] tab={0} has been switched, so cancel UI update for this tab.", tab));
            return;
        }
        switch (tab)
        {
            case NORVATECPanelAddressBookController.ActiveTab.Chat:
                break;
            case NORVATECPanelAddressBookController.ActiveTab.Search:
                EnableEmptyProfileUI(false);
                break;
            default:
                Debug.LogWarning(string.Format("[AddressBookDetailAreaView][EnableEmptyProfileUI] Not support this tab={0}", tab));
                break;
        }
    }


    /// <summary>
    /// Shows the empty profile and hides the other detail roots. It records Profile, not an empty
    /// value, as the current right view, restores the default empty message key and tints the logo
    /// with a fixed Color32.
    /// </summary>
    private void EnableEmptyProfileUI(bool showFavoriteGrayout = false)

    {
        NORVATECPanelAddressBookController.CurrentActiveRightView = NORVATECPanelAddressBookController.ActiveRightView.Profile;
        SetGameObjectActive(emptyProfileUIRoot, true);
        //set the empty state for each tab

        SetGameObjectActive(RightEmptyGroupUI, false);
        SetGameObjectActive(RightEmptySearchUI, false);
        SetGameObjectActive(profileUIRoot, false);
        SetGameObjectActive(editNickNameUIRoot, false);
        SetGameObjectActive(loadingScreenUIRoot, false);
        SetGameObjectActive(confirmUIRoot, false);
        SetGameObjectActive(rsrChatContentViewUIRoot, false);
        // Stopping the confirmation coroutine here keeps a pending completion callback from firing
        // after the user has moved to this view.
        DisableResultUI();
        SetEmptyTextKey();
        if (profileLogo != null)
        {
            profileLogo.color = new Color32(234, 237, 238, 255);
        }
    }

    /// <summary>
    /// Acts only while the Chat tab is active. It shows the chat empty placeholder, records
    /// ChatEmpty and stores emptyKey, so later language changes keep this message rather than the
    /// profile default.
    /// </summary>
    public void EnableEmptyChatUI(string emptyKey = "STRING_AddressBook_Chat_DetailEmpty_Title")
    {
        if (!NORVATECPanelAddressBookController.isTab(NORVATECPanelAddressBookController.ActiveTab.Chat))
        {
            return;
        }

        SetGameObjectActive(emptyProfileUIRoot, false);
        NORVATECPanelAddressBookController.CurrentActiveRightView = NORVATECPanelAddressBookController.ActiveRightView.ChatEmpty;
        SetGameObjectActive(rsrChatEmptyUIRoot, true);
        SetGameObjectActive(RightEmptyGroupUI, false);
        SetGameObjectActive(RightEmptySearchUI, false);
        SetGameObjectActive(profileUIRoot, false);
        SetGameObjectActive(editNickNameUIRoot, false);
        SetGameObjectActive(loadingScreenUIRoot, false);
        SetGameObjectActive(confirmUIRoot, false);
        SetGameObjectActive(rsrChatContentViewUIRoot, false);
        DisableResultUI();
        SetEmptyTextKey(emptyKey);
        if (profileLogo != null)
        {
            profileLogo.color = new Color32(234, 237, 238, 255);
        }
    }

    /// <summary>
    /// Has no tab guard. This method and EnableEmptyGroupSearchResultsUI both record GroupEmpty and
    /// differ only in which of the two group placeholders is shown.
    /// </summary>
    public void EnableEmptyGroupUI()

    {
        SetGameObjectActive(emptyProfileUIRoot, false);
        //set the empty state for each tab
        NORVATECPanelAddressBookController.CurrentActiveRightView = NORVATECPanelAddressBookController.ActiveRightView.GroupEmpty;
        SetGameObjectActive(RightEmptyGroupUI, true);
        SetGameObjectActive(RightEmptySearchUI, false);
        SetGameObjectActive(profileUIRoot, false);
        SetGameObjectActive(editNickNameUIRoot, false);
        SetGameObjectActive(loadingScreenUIRoot, false);
        SetGameObjectActive(confirmUIRoot, false);
        SetGameObjectActive(rsrChatContentViewUIRoot, false);
        DisableResultUI();
    }

    public void EnableEmptyGroupSearchResultsUI()
    {
        SetGameObjectActive(emptyProfileUIRoot, false);
        //set the empty state for each tab
        NORVATECPanelAddressBookController.CurrentActiveRightView = NORVATECPanelAddressBookController.ActiveRightView.GroupEmpty;
        SetGameObjectActive(RightEmptyGroupUI, false);
        SetGameObjectActive(RightEmptySearchUI, true);
        SetGameObjectActive(profileUIRoot, false);
        SetGameObjectActive(editNickNameUIRoot, false);
        SetGameObjectActive(loadingScreenUIRoot, false);
        SetGameObjectActive(confirmUIRoot, false);
        SetGameObjectActive(rsrChatContentViewUIRoot, false);
        DisableResultUI();
    }

    /// <summary>
    /// Chat and Search both lead to the same profile view. Any other tab logs a warning, and a tab
    /// that is no longer active is dropped.
    /// </summary>
    public void EnableUserProfileUI(NORVATECPanelAddressBookController.ActiveTab tab)
    {
        if (!NORVATECPanelAddressBookController.isTab(tab))
        {
            Debug.LogWarning(string.Format("[AddressBookDetailAreaView][EnableUserProfileUI] tab={0} has been switched, so cancel UI update for this tab.", tab));
            return;
        }
        switch (tab)
        {
            case NORVATECPanelAddressBookController.ActiveTab.Chat:
                EnableUserProfileUI(true);
                break;
            case NORVATECPanelAddressBookController.ActiveTab.Search:
                EnableUserProfileUI(false);
                break;
            default:
                Debug.LogWarning(string.Format("[AddressBookDetailAreaView][EnableUserProfileUI] Not support this tab={0}", tab));
                break;
        }
    }

    /// <summary>
    /// Shows the profile root and records Profile. rsrChatEmptyUIRoot and userListViewUIRoot are
    /// not touched here.
    /// </summary>
    private void EnableUserProfileUI(bool showViewMoreBtn)
    {
        //set the empty state for each tab
        SetGameObjectActive(emptyProfileUIRoot, false);
        SetGameObjectActive(RightEmptyGroupUI, false);
        SetGameObjectActive(RightEmptySearchUI, false);
        NORVATECPanelAddressBookController.CurrentActiveRightView = NORVATECPanelAddressBookController.ActiveRightView.Profile;
        SetGameObjectActive(profileUIRoot, true);
        SetGameObjectActive(editNickNameUIRoot, false);
        SetGameObjectActive(loadingScreenUIRoot, false);
        SetGameObjectActive(confirmUIRoot, false);
        SetGameObjectActive(rsrChatContentViewUIRoot, false);
        DisableResultUI();
    }

    /// <summary>
    /// Chat and Search both show the loading screen. The tab check only keeps a late call from
    /// replacing the view of a tab the user has left.
    /// </summary>
    public void EnableLoadingScreen(NORVATECPanelAddressBookController.ActiveTab tab)
    {
        if (!NORVATECPanelAddressBookController.isTab(tab))
        {
            Debug.LogWarning(string.Format("[AddressBookDetailAreaView][EnableLoadingScreen] tab={0} has been switched, so cancel UI update for this tab.", tab));
            return;
        }
        switch (tab)
        {
            case NORVATECPanelAddressBookController.ActiveTab.Chat:
                EnableLoadingScreen();
                break;
            case NORVATECPanelAddressBookController.ActiveTab.Search:
                EnableLoadingScreen();
                break;
            default:
                Debug.LogWarning(string.Format("[AddressBookDetailAreaView][EnableLoadingScreen] Not support this tab={0}", tab));
                break;
        }
    }
    /// <summary>
    /// Everything else is hidden before LoadingScreen is recorded and the loading root is shown.
    /// </summary>
    private void EnableLoadingScreen()
    {
        //setthe empty state for each tab
        SetGameObjectActive(emptyProfileUIRoot, false);
        SetGameObjectActive(RightEmptyGroupUI, false);
        SetGameObjectActive(RightEmptySearchUI, false);
        SetGameObjectActive(profileUIRoot, false);
        SetGameObjectActive(editNickNameUIRoot, false);
        SetGameObjectActive(confirmUIRoot, false);
        SetGameObjectActive(rsrChatContentViewUIRoot, false);
        NORVATECPanelAddressBookController.CurrentActiveRightView = NORVATECPanelAddressBookController.ActiveRightView.LoadingScreen;
        SetGameObjectActive(loadingScreenUIRoot, true);
        DisableResultUI();
    }

    /// <summary>
    /// Has no tab guard. It records EditChatNickName and shows the nickname editor alone among the
    /// detail roots.
    /// </summary>
    public void EnableEditNickNameUI()
    {
        NORVATECPanelAddressBookController.CurrentActiveRightView = NORVATECPanelAddressBookController.ActiveRightView.EditChatNickName;
        SetGameObjectActive(emptyProfileUIRoot, false);
        SetGameObjectActive(RightEmptyGroupUI, false);
        SetGameObjectActive(RightEmptySearchUI, false);
        SetGameObjectActive(profileUIRoot, false);
        SetGameObjectActive(editNickNameUIRoot, true);
        SetGameObjectActive(loadingScreenUIRoot, false);
        SetGameObjectActive(confirmUIRoot, false);
        SetGameObjectActive(rsrChatContentViewUIRoot, false);
        DisableResultUI();
    }

    /// <summary>
    /// Only the Chat tab has a chat view; other tabs log a warning.
    /// </summary>
    public void EnableChatViewUI(NORVATECPanelAddressBookController.ActiveTab tab)
    {
        if (!NORVATECPanelAddressBookController.isTab(tab))
        {
            Debug.LogWarning(string.Format("[AddressBookDetailAreaView][EnableChatViewUI] tab={0} has been switched, so cancel UI update for this tab.", tab));
            return;
        }
        switch (tab)
        {
            case NORVATECPanelAddressBookController.ActiveTab.Chat:
                EnableChatViewUI();
                break;
            default:
                Debug.LogWarning(string.Format("[AddressBookDetailAreaView][EnableChatViewUI] Not support this tab={0}", tab));
                break;
        }
    }

    /// <summary>
    /// As with the chat view, only the Chat tab is supported.
    /// </summary>
    public void EnableFriendFriendsListViewUI(NORVATECPanelAddressBookController.ActiveTab tab)
    {
        if (!NORVATECPanelAddressBookController.isTab(tab))
        {
            Debug.LogWarning(string.Format("[AddressBookDetailAreaView][EnableFriendFriendsListViewUI] tab={0} has been switched, so cancel UI update for this tab.", tab));
            return;
        }
        switch (tab)
        {
            case NORVATECPanelAddressBookController.ActiveTab.Chat:
                EnableFriendFriendsListViewUI();
                break;
            default:
                Debug.LogWarning(string.Format("[AddressBookDetailAreaView][EnableFriendFriendsListViewUI] Not support this tab={0}", tab));
                break;
        }
    }
    /// <summary>
    /// Shows the chat content root and records RsrChat. This is the only method in the class that
    /// hides rsrChatEmptyUIRoot; the other view switches leave that placeholder as it was.
    /// </summary>
    private void EnableChatViewUI()
    {
        NORVATECPanelAddressBookController.CurrentActiveRightView = NORVATECPanelAddressBookController.ActiveRightView.RsrChat;

        //set the empty state for each tab
        SetGameObjectActive(emptyProfileUIRoot, false);

        SetGameObjectActive(rsrChatEmptyUIRoot, false);
        SetGameObjectActive(RightEmptyGroupUI, false);
        SetGameObjectActive(RightEmptySearchUI, false);
        SetGameObjectActive(profileUIRoot, false);
        SetGameObjectActive(editNickNameUIRoot, false);
        SetGameObjectActive(loadingScreenUIRoot, false);
        SetGameObjectActive(confirmUIRoot, false);
        SetGameObjectActive(rsrChatContentViewUIRoot, true);
        DisableResultUI();
    }

    /// <summary>
    /// Hides every detail root and records FriendsList. It shows nothing itself, so the visible
    /// friends list content must come from elsewhere.
    /// </summary>
    private void EnableFriendFriendsListViewUI()
    {
        //set the empty state for each tab
        SetGameObjectActive(emptyProfileUIRoot, false);
        SetGameObjectActive(RightEmptyGroupUI, false);
        SetGameObjectActive(RightEmptySearchUI, false);
        SetGameObjectActive(profileUIRoot, false);
        SetGameObjectActive(editNickNameUIRoot, false);
        SetGameObjectActive(loadingScreenUIRoot, false);
        SetGameObjectActive(confirmUIRoot, false);
        SetGameObjectActive(rsrChatContentViewUIRoot, false);
        NORVATECPanelAddressBookController.CurrentActiveRightView = NORVATECPanelAddressBookController.ActiveRightView.FriendsList;
        DisableResultUI();
    }

    /// <summary>
    /// Acts only in the Chat tab. It clears the other views and records EditChatMemberList without
    /// showing a root of its own.
    /// </summary>
    public void EnableSelectUserViewUI()
    {
        if (!NORVATECPanelAddressBookController.isTab(NORVATECPanelAddressBookController.ActiveTab.Chat))
        {
            return;
        }
        SetGameObjectActive(emptyProfileUIRoot, false);
        SetGameObjectActive(RightEmptyGroupUI, false);
        SetGameObjectActive(RightEmptySearchUI, false);
        SetGameObjectActive(profileUIRoot, false);
        SetGameObjectActive(editNickNameUIRoot, false);
        SetGameObjectActive(loadingScreenUIRoot, false);
        SetGameObjectActive(confirmUIRoot, false);
        SetGameObjectActive(rsrChatContentViewUIRoot, false);
        NORVATECPanelAddressBookController.CurrentActiveRightView = NORVATECPanelAddressBookController.ActiveRightView.EditChatMemberList;
        DisableResultUI();
    }

    public void EnableUserListViewUI()
    {
        
        // Returns only when neither the Chat tab nor the chat-list page is active; either one
        // alone lets the view open. userListViewUIRoot is shown here, and no method of this class
        // hides it again.
        if (!NORVATECPanelAddressBookController.isTab(NORVATECPanelAddressBookController.ActiveTab.Chat)  && !NORVATECPanelAddressBookController.isChatPage(NORVATECPanelAddressBookController.ActiveChatPage.ChatList))
        {
            return;
        }
        SetGameObjectActive(emptyProfileUIRoot, false);
        SetGameObjectActive(RightEmptyGroupUI, false);
        SetGameObjectActive(RightEmptySearchUI, false);
        SetGameObjectActive(profileUIRoot, false);
        SetGameObjectActive(editNickNameUIRoot, false);
        SetGameObjectActive(loadingScreenUIRoot, false);
        SetGameObjectActive(confirmUIRoot, false);
        SetGameObjectActive(rsrChatContentViewUIRoot, false);
        NORVATECPanelAddressBookController.CurrentActiveRightView = NORVATECPanelAddressBookController.ActiveRightView.UserList;
        SetGameObjectActive(userListViewUIRoot, true);
        DisableResultUI();

    }

    /// <summary>
    /// Records None but hides only the profile and loading roots. The other views keep their state.
    /// </summary>
    public void DisableContactDetailsViewUI()
    {
        NORVATECPanelAddressBookController.CurrentActiveRightView = NORVATECPanelAddressBookController.ActiveRightView.None;
        SetGameObjectActive(profileUIRoot, false);
        SetGameObjectActive(loadingScreenUIRoot, false);
    }

    /// <summary>
    /// Stops the timer only. confirmUIRoot is not hidden here, which is why each view switch also
    /// hides it explicitly.
    /// </summary>
    public void DisableResultUI()
    {
        if (displayResultUICoroutine != null)
        {
            StopCoroutine(displayResultUICoroutine);
            displayResultUICoroutine = null;
        }
    }

    /// <summary>
    /// False when the loading root is unassigned. Otherwise it reports the root's own active flag.
    /// </summary>
    public bool IsLoadingUiVisible()
    {
        if (loadingScreenUIRoot != null)
        {
            return loadingScreenUIRoot.activeSelf;
        }
        return false;
    }

    // Function for reuse. For example, some tasks has to be done every time we switch to contact lsit view.
    private void SetGameObjectActive(GameObject obj, bool value)
    {
        // Unassigned references are ignored, and SetActive is called only when the flag actually
        // differs, so repeated view switches leave already-correct objects alone.
        if (obj != null)
        {
            if (obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }

    /// <summary>
    /// Null-safe read of an object's own active flag; an unassigned object reads as inactive.
    /// </summary>
    public bool GetGameObjectActiveSelf(GameObject obj)
    {
        return obj != null && obj.activeSelf;
    }



}

}
