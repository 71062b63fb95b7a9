/*
 * Drives an agenda panel for one bulletin space: Open takes an AltatroBulletinController, and the
 * portal list, current version index and room token are all read live from that controller's
 * viewModel. Opening resets the view once. It starts asynchronous checks for the room lock and for
 * the right to create sessions, and for dynamic spaces it asks for today's sessions and builds one
 * sorted row per session. The enter button validates the user and then opens the join-session
 * input dialog, opens a confirmation dialog, or raises a portal transit event. Create-session and
 * enter end by raising a hidden event and destroying this object. A language-change event
 * re-applies all visible text from the current state flags.
 */
using System;
using System.Collections.Generic;
using CommonComponent;
using SmartLocalization;
using TMPro;
using UnityEngine;
using VRMeeting.Altatro;
using VRMeeting.Altatro.Calendar;
using VRMeeting.Altatro.GroupInvite;
using VRMeeting.Altatro.Portal;
using VRMeeting.Altatro.TALRATIX;
using VRMeeting.Altatro.TALRATIX.Events;
using VRMeeting.Altatro.TALRATIX.UI;
using VRMeeting.Altatro.Events;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Events.NORVATEC;
using VRMeeting.TimeUtils;
using VRMeeting.Dialog;
using VRMeeting.Notification;
using VRMeeting.Data;
using VRMeeting.UI;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Altatro.TALRATIX.OMC;
using Avataaars;
using Avataaars.Spanels;
using VRMeeting.Avatar;
using VRMeeting.HMD;
using VRMeeting.Logger;


namespace VRMeeting.Altatro.Bulletin
{
    /// <summary>
    /// Open must run with a non-null controller before most handlers: the owner, create-session and
    /// dialog handlers call bulletinController directly. The enter, next and previous handlers
    /// check it for null first.
    /// </summary>
    public class AltatroBulletinAgendaController : MonoBehaviour
    {
        /// <summary>
        /// Template row cloned once per retrieved session. Clones go under the template's parent,
        /// and the template itself is never activated here.
        /// </summary>
        [SerializeField] private GameObject agendaItem;
        /// <summary>
        /// Hidden by InitView. Opened through its AltatroCalendarInputJoinSessionController only
        /// when the dynamic-space validation callback reports false.
        /// </summary>
        [SerializeField] private GameObject joinSessionInputDialog;
        /// <summary>
        /// Confirmation dialog shown before transit unless the "TalratixJoinSpaceBulletinAgenda"
        /// don't-show-again option is already stored. UpdateLocalization re-texts it only while it
        /// is active.
        /// </summary>
        [SerializeField] private GameObject askSessionEnterDialog;
        /// <summary>
        /// Toggled open and closed by OnClickOwnerBtn; each opening rebuilds the owner rows.
        /// </summary>
        [SerializeField] private GameObject ownersDialog;
        
        /// <summary>
        /// Template for owner rows. CloneOwners adds an AltatroBulletinAgendaOwnerView to every
        /// clone at runtime.
        /// </summary>
        [SerializeField] private GameObject ownerItem;

        /// <summary>
        /// Starts disabled in InitView and is enabled only by a lock check that reports the room
        /// unlocked.
        /// </summary>
        [SerializeField] private InteractButton enterBtn;
        [SerializeField] private GameObject preBtn;
        [SerializeField] private GameObject nextBtn;
        [SerializeField] private GameObject createSessionBtn;
        [SerializeField] private GameObject bottomPage;
        [SerializeField] private GameObject itemPage;
        /// <summary>
        /// Page dots, one per portal version. InitView keeps the first two entries and clones
        /// itemPage for the rest, so list index i matches portal index i.
        /// </summary>
        [SerializeField] private List<GameObject> listPageIcon = new List<GameObject>();
        [SerializeField] private GameObject closeBtnVR;
        [SerializeField] private GameObject closeBtnMobile;
        
        [SerializeField] private TextMeshProUGUI roomName;
        [SerializeField] private TextMeshProUGUI roomType;
        [SerializeField] private TextMeshProUGUI roomVersion;
        [SerializeField] private TextMeshProUGUI titleDate;
        [SerializeField] private TextMeshProUGUI titleToday;
        [SerializeField] private TextMeshProUGUI titleEmpty;
        [SerializeField] private TextMeshProUGUI btnOwnerText;
        [SerializeField] private TextMeshProUGUI btnEnterText;
        [SerializeField] private TextMeshProUGUI ownerTitleText;
        [SerializeField] private TextMeshProUGUI titleCheckingEnterSpaceDialogue;
        [SerializeField] private TextMeshProUGUI contentCheckingEnterSpaceDialogue;
        [SerializeField] private TextMeshProUGUI checkingEnterSpaceDialogue;
        [SerializeField] private TextMeshProUGUI cancelEnterSpaceDialogue;
        [SerializeField] private TextMeshProUGUI confirmEnterSpaceDialogue;
        
        /// <summary>
        /// Instantiated agenda rows. They are destroyed and cleared before each dynamic retrieval
        /// so a refresh does not stack duplicates.
        /// </summary>
        private List<GameObject> listMeetingItem = new List<GameObject>();
        /// <summary>
        /// Owner rows currently shown. Its Count supplies the "(n)" suffix of the owners title.
        /// </summary>
        private List<GameObject> listOwnerItem = new List<GameObject>();
        /// <summary>
        /// Makes InitView run only once per component. A refresh through Open therefore skips the
        /// reset, and the dynamic branch of Open clears old rows itself.
        /// </summary>
        private bool bInit = false;
        /// <summary>
        /// Last result from the lock check; false until that callback arrives. UpdateLocalization
        /// reads it to pick locked or enter wording.
        /// </summary>
        private bool isRoomLocked = false;
        /// <summary>
        /// Blocks repeated enter clicks while the dynamic-space validation is pending. Both of its
        /// callbacks clear it. The persistent path never sets it.
        /// </summary>
        private bool isCheckingEnterSpace = false;
        /// <summary>
        /// Checkbox state from the confirmation dialog. It is persisted only on confirm and reset
        /// to false on cancel.
        /// </summary>
        private bool isDontShowAgain = false;
        private AltatroBulletinController bulletinController;
        /// <summary>
        /// Null when there is no controller or viewModel. InitView, OnClickCreateSession and the
        /// paging handlers read portals.Count directly, so they rely on Open having set a
        /// controller whose viewModel holds a list.
        /// </summary>
        private List<AltatroSuperAppPortalModel> portals
        {
            get
            {
                if (bulletinController != null && bulletinController.viewModel != null)
                {
                    return bulletinController.viewModel.portals;
                }
                return null;
            }
        }
        /// <summary>
        /// Falls back to 0 without a controller or viewModel. Every per-version property and
        /// SetPageIndex index with this value.
        /// </summary>
        private int nowIndex
        {
            get
            {
                if (bulletinController != null && bulletinController.viewModel != null)
                {
                    return bulletinController.viewModel.index;
                }
                return 0;
            }
        }
        /// <summary>
        /// Returns portals[nowIndex], which needs a non-empty list and an index in range. Only the
        /// missing controller or viewModel case yields null.
        /// </summary>
        private AltatroSuperAppPortalModel nowPortal
        {
            get
            {
                if (bulletinController != null && bulletinController.viewModel != null)
                {
                    return portals[nowIndex];
                }
                return null;
            }
        }
        /// <summary>
        /// Token of the version currently shown. It keys the lock check, the validation calls, the
        /// session request and the member lookup for persistent spaces.
        /// </summary>
        private string currentRoomToken
        {
            get
            {
                if (bulletinController != null && bulletinController.viewModel != null)
                {
                    return portals[nowIndex].RoomToken;
                }
                return null;
            }
        }
        /// <summary>
        /// Same lookup as currentRoomToken, returning the portal's RoomId. OnClickCreateSession
        /// copies it into the new session model.
        /// </summary>
        private string currentRoomId
        {
            get
            {
                if (bulletinController != null && bulletinController.viewModel != null)
                {
                    return portals[nowIndex].RoomId;
                }
                return null;
            }
        }
        /// <summary>
        /// Returns an empty string rather than null when there is no controller or viewModel, so
        /// assigning it to a text field just blanks the label.
        /// </summary>
        private string currentVersionName
        {
            get
            {
                if (bulletinController != null && bulletinController.viewModel != null)
                {
                    return bulletinController.viewModel.GetFirstBulletinVersionName();
                }
                return "";
            }
        }

        // Start is called before the first frame update
        void Start()
        {
           
        }

        /// <summary>
        /// Subscribes only while the object is enabled, so language changes re-text the panel.
        /// OnDisable removes the same handler to keep subscriptions balanced.
        /// </summary>
        void OnEnable()
        {
            EventBus.StartListeningEvent<NORVATECSettingsChangedEvent>(OnNORVATECSettingsChangedEvent);
        }

        void OnDisable()
        {
            EventBus.StopListeningEvent<NORVATECSettingsChangedEvent>(OnNORVATECSettingsChangedEvent);
        }

        /// <summary>
        /// Ignores null events and every setting except Language. Only a language switch triggers
        /// re-localization.
        /// </summary>
        private void OnNORVATECSettingsChangedEvent(NORVATECSettingsChangedEvent inEvent)
        {
            Debug.Log("[AltatroBulletinAgendaController]:[OnNORVATECSettingsChangedEvent]");
            if (inEvent != null)
            {
                if (inEvent.settingItemId == SettingsItemId.Language)
                {
                    Debug.Log("[AltatroBulletinAgendaController]:[OnNORVATECSettingsChangedEvent]: UpdateLocalization");
                    UpdateLocalization();
                }
            }
        }
        
        /// <summary>
        /// Rebuilds every label from state flags instead of from stored strings, so the text after
        /// a language switch matches the lock state, the space type and the owner count.
        /// </summary>
        private void UpdateLocalization()
        {
            titleToday.text = LanguageManager.Instance.GetTextValue("STRING_LobbyUI_MeetingList_Today");
            btnOwnerText.text = LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_SpaceOwners");
            if (isRoomLocked)
            {
                btnEnterText.text = LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_RoomLocked");
            }
            else
            {
                btnEnterText.text = LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_Enterspace");
            }

            roomVersion.text = currentVersionName;
            if (bulletinController.IsDynamicMeetingType())
            {
                roomType.text = LanguageManager.Instance.GetTextValue("STRING_Map_GridView_RoomType_Dynamic");
                // For dynamic spaces an empty titleEmpty means session rows are listed (the
                // success callback cleared it), so it stays blank. Any other text is replaced with
                // the no-sessions message.
                if (titleEmpty.text != "")
                {
                    titleEmpty.text = LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_NoSessions");
                }
            }
            else if (bulletinController.IsPersistentMeetingType())
            {
                roomType.text = LanguageManager.Instance.GetTextValue("STRING_Map_GridView_RoomType_Persistent");
                if (isRoomLocked)
                {
                    titleEmpty.text = LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_RoomLocked");
                }
                else
                {
                    titleEmpty.text = LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_Available");
                }
            }
            // The dialog texts are set when the dialog opens, so only a visible dialog needs them
            // refreshed here.
            if (askSessionEnterDialog.activeSelf)
            {
                checkingEnterSpaceDialogue.text = LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_DontShow");
                cancelEnterSpaceDialogue.text = LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_CancelButton");
                confirmEnterSpaceDialogue.text = LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_EnterButton");
                titleCheckingEnterSpaceDialogue.text = String.Format(LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_Title"), bulletinController.GetSpaceName());
                contentCheckingEnterSpaceDialogue.text = String.Format(LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_Content"), bulletinController.GetSpaceName());
            }

            // Always appends the owner count. If the owners dialog has never been opened, the list
            // is empty and the suffix reads "(0)".
            ownerTitleText.text = LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_SpaceOwners") + "(" + listOwnerItem.Count.ToString() + ")";
        }

        /// <summary>
        /// Puts the panel in its initial state: locked wording, disabled enter button, hidden
        /// create button and dialogs, today's date, the close button for the platform, and page
        /// dots for multiple versions.
        /// </summary>
        private void InitView()
        {
            if (bInit)
            {
                return;
            }

            Debug.Log("[AltatroBulletinAgendaController]:[InitView]");
            
            bInit = true;
            titleToday.text = LanguageManager.Instance.GetTextValue("STRING_LobbyUI_MeetingList_Today");
            titleEmpty.text = "";
            btnOwnerText.text = LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_SpaceOwners");
            // The panel starts pessimistic, showing locked text and a disabled button.
            // CheckMeetingRoomLockedSuccess flips both once the server answers.
            btnEnterText.text = LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_RoomLocked");
            
            enterBtn.SetBtnEnable(false);
            
            createSessionBtn.SetActive(false);
            roomVersion.text = currentVersionName;
            
            // Local date as a four-digit year, month and day separated by slashes. It is set only
            // here, so it is not updated while the panel stays open across midnight.
            titleDate.text = DateTime.Now.ToString("yyyy/MM/dd");
            preBtn.SetActive(false);
            nextBtn.SetActive(false);
            bottomPage.SetActive(false);
            joinSessionInputDialog.SetActive(false);
            askSessionEnterDialog.SetActive(false);
            // Destroys any rows left over before the first Open builds new ones.
            for (int i = 0; i < listMeetingItem.Count; i++)
            {
                Destroy(listMeetingItem[i]);
            }
            
            listMeetingItem.Clear();

            // Only one close button is active: the mobile one on phone UI, the VR one otherwise.
            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone)
            {
                Debug.Log("[AltatroBulletinAgendaController]:[InitView]: Enable mobile close button");
                closeBtnMobile.SetActive(true);
                closeBtnVR.SetActive(false);
            }
            else
            {
                Debug.Log("[AltatroBulletinAgendaController]:[InitView]: Enable VR close button");
                closeBtnMobile.SetActive(false);
                closeBtnVR.SetActive(true);
            }

            preBtn.SetActive(false);
            nextBtn.SetActive(false);
            bottomPage.SetActive(false);
            // Destroys page dots from index 2 onward, leaving the two base entries as the start of
            // the dot row.
            for (int i = 2; i < listPageIcon.Count; i++)
            {
                Destroy(listPageIcon[i]);
            }

            // Removes entries that compare equal to null. Stepping i back after RemoveAt keeps the
            // element that shifts into slot i from being skipped.
            for (int i = 0; i < listPageIcon.Count; i++)
            {
                if (listPageIcon[i] == null)
                {
                    listPageIcon.RemoveAt(i);
                    i--;
                }
            }

            // Paging appears only with more than one version. For example, 4 portals give
            // loopCount 2: two base dots plus two clones make four, one per portal index.
            if (portals.Count > 1)
            {
                Debug.Log("[AltatroBulletinAgendaController]:[InitView]: Have multiple versions: " + portals.Count.ToString());
                preBtn.SetActive(true);
                nextBtn.SetActive(true);
                bottomPage.SetActive(true);
                int loopCount = portals.Count - 2;

                for (int i = 0; i < loopCount; i++)
                {
                    GameObject cloneObj = Instantiate(itemPage);
                    cloneObj.transform.SetParent(itemPage.transform.parent);
                    cloneObj.transform.localScale = new Vector3(1, 1, 1);
                    cloneObj.transform.localPosition = new Vector3(1, 1, -1);
                    cloneObj.transform.localRotation = Quaternion.identity;
                    listPageIcon.Add(cloneObj);
                }
                // Highlights the dot for the current index and sets the arrows. With a single
                // portal this is never called from InitView, so the two base dots keep their
                // default state.
                SetPageIndex();
            }
        }

        /// <summary>
        /// Starts an asynchronous lock query for the current token. On error the callback only
        /// logs, so the enter button stays disabled with the locked wording from InitView.
        /// </summary>
        private void CheckRoomLocked()
        {
            Debug.Log("[AltatroBulletinAgendaController]:[CheckRoomLocked]");
            ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.CheckMeetingRoomLocked(currentRoomToken, CheckMeetingRoomLockedSuccess, CheckMeetingRoomLockedError);
        }

        private void CheckMeetingRoomLockedError(string msg)
        {
            Debug.LogError("[AltatroBulletinAgendaController]:[CheckMeetingRoomLockedError]: " + msg);
        }

        /// <summary>
        /// Stores the result for UpdateLocalization, then sets the button text and enablement. For
        /// persistent spaces titleEmpty also shows locked or available, because those spaces have
        /// no session list to fill it.
        /// </summary>
        private void CheckMeetingRoomLockedSuccess(bool bLock)
        {
            Debug.Log("[AltatroBulletinAgendaController]:[CheckMeetingRoomLockedSuccess]: is Lock: " + bLock.ToString());
            isRoomLocked = bLock;
            if (bLock)
            {
                btnEnterText.text = LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_RoomLocked");
                enterBtn.SetBtnEnable(false);
                if (bulletinController.IsPersistentMeetingType())
                {
                    titleEmpty.text = LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_RoomLocked");
                }
            }
            else
            {
                btnEnterText.text = LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_Enterspace");
                enterBtn.SetBtnEnable(true);
                if (bulletinController.IsPersistentMeetingType())
                {
                    titleEmpty.text = LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_Available");
                }
            }
        }

        /// <summary>
        /// The create-session button is shown only for a dynamic space whose validation returns
        /// true. Persistent spaces, unknown types and validation errors all leave it hidden.
        /// </summary>
        private void CheckUserVaildForCreatingSession()
        {
            if (bulletinController.IsDynamicMeetingType())
            {
                Debug.Log("[AltatroBulletinAgendaController]:[CheckUserVaildForRoom]: Dynamic space");
                ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.CheckUserValidationOfCurrentDynamicSpace(currentRoomToken, (bool bVaild) =>
                {
                    Debug.Log("[AltatroBulletinAgendaController]:[OnCheckValidationSuccess]: bVaild: " + bVaild.ToString());
                    createSessionBtn.SetActive(bVaild);
                }, (string msg) =>
                {
                    Debug.Log("[AltatroBulletinAgendaController]:[OnCheckValidationError]: error: " + msg);
                    createSessionBtn.SetActive(false);
                });
            }
            else if (bulletinController.IsPersistentMeetingType())
            {
                Debug.Log("[AltatroBulletinAgendaController]:[CheckUserVaildForRoom]: Persistent space");
                createSessionBtn.SetActive(false);
            }
            else
            {
                Debug.LogError("[AltatroBulletinAgendaController]:[CheckUserVaildForRoom]: unknow space");
                createSessionBtn.SetActive(false);
            }
        }

        /// <summary>
        /// The roomToken argument is used only to look up the org meeting data, and the request
        /// token comes from that data. Without data the failure handler runs immediately and only
        /// logs.
        /// </summary>
        private void RetrieveDynamicSession(string roomToken)
        {
            OrgMeetingAndTypeModel dataForRoom = ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.GetOrgMeetingData(roomToken);
            if (dataForRoom != null)
            {
                Debug.Log("[AltatroBulletinAgendaController]:[RetrieveDynamicSession]");
                RetrieveDynamicSessionTimePreiodInputModel input = new RetrieveDynamicSessionTimePreiodInputModel();
                // The window covers the whole current local day. At any time of day it runs from
                // 00:00:00 to 23:59:59 of that same date, converted with
                // TimeUtility.DateTimeToTimestamp.
                DateTime startWorkTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
                DateTime endWorkTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);
                input.startTimestamp = TimeUtility.DateTimeToTimestamp(startWorkTime);
                input.endTimestamp = TimeUtility.DateTimeToTimestamp(endWorkTime);
                input.token = dataForRoom.roomToken;
                VrMeetingWebServiceHelperForTalratixDynamicSession s = new VrMeetingWebServiceHelperForTalratixDynamicSession();
                s.RetrieveDynamicSessionTimePeriodRequest(input, OnRetrieveDynamicSessionSuccess, OnRetrieveDynamicSessionFail);
            }
            else
            {
                Debug.LogError("[AltatroBulletinAgendaController]:[RetrieveDynamicSession]: meetingData is null");
                OnRetrieveDynamicSessionFail("meetingData is null");
            }
        }

        private void OnRetrieveDynamicSessionFail(string msg)
        {
            Debug.LogError("[AltatroBulletinAgendaController]:[OnRetrieveDynamicSessionFail]: " + msg);
        }

        /// <summary>
        /// Parses the JSON with JsonUtility into a DynamicSessionDataArray. An empty session array
        /// or an empty message shows the no-sessions text; otherwise one row is built per session.
        /// </summary>
        private void OnRetrieveDynamicSessionSuccess(string msg)
        {
            Debug.Log("[AltatroBulletinAgendaController]:[OnRetrieveDynamicSessionSuccess]: " + msg);
            if (!string.IsNullOrEmpty(msg))
            {
                Debug.Log("[AltatroBulletinAgendaController]:[OnRetrieveDynamicSessionSuccess]: DynamicSessionDataArray");
                DynamicSessionDataArray dynamicSessions = JsonUtility.FromJson<DynamicSessionDataArray>(msg);

                if (dynamicSessions.sessions.Length == 0)
                {
                    Debug.Log("[AltatroBulletinAgendaController]:[OnRetrieveDynamicSessionSuccess]: sessions.Length == 0");
                    titleEmpty.text = LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_NoSessions");
                }
                else
                {
                    // Clearing the text marks that rows are present. UpdateLocalization checks for
                    // this empty value to keep the title blank.
                    titleEmpty.text = "";
                    roomVersion.text = currentVersionName;
                    foreach (DynamicSessionData session in dynamicSessions.sessions)
                    {
                        GameObject cloneObj = Instantiate(agendaItem);
                        // The session is stored on an added CalendarItemData, which both the sort
                        // comparer and the row view read.
                        cloneObj.AddComponent<CalendarItemData>();
                        cloneObj.GetComponent<CalendarItemData>().dynamicSessionData = session;
                        listMeetingItem.Add(cloneObj);
                    }

                    // Rows are sorted before they are parented. SetParent appends each one as the
                    // last sibling, so the order of rows under the parent follows the comparer.
                    listMeetingItem.Sort(new CompareByStartingTime());

                    for (int i = 0; i < listMeetingItem.Count; i++)
                    {
                        listMeetingItem[i].transform.SetParent(agendaItem.transform.parent);
                        listMeetingItem[i].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                        listMeetingItem[i].transform.localPosition = new Vector3(1.0f, 1.0f, -1.0f);
                        listMeetingItem[i].transform.localRotation = Quaternion.identity;

                        CalendarItemData calendarItemData = listMeetingItem[i].GetComponent<CalendarItemData>();
                        // Only CalendarItemData is added at runtime, so the agendaItem template
                        // must already carry an AltatroBulletinAgendaItemView.
                        listMeetingItem[i].GetComponent<AltatroBulletinAgendaItemView>().SetUi(this, calendarItemData);

                        // Each clone is activated explicitly, so the template itself can stay
                        // inactive.
                        listMeetingItem[i].SetActive(true);
                    }
                }
            }
            else
            {
                Debug.LogError("[AltatroBulletinAgendaController]:[OnRetrieveDynamicSessionSuccess]: msg is null or empty");
                titleEmpty.text = LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_NoSessions");
            }
        }
        
        /// <summary>
        /// Entry point, also called again by OnClickRefresh. InitView runs only the first time. The
        /// lock and create-permission checks are fired without waiting and finish later in their
        /// callbacks. The visible event is raised on every path that passes the controller null
        /// check, including an unknown space type.
        /// </summary>
        public void Open(AltatroBulletinController controller)
        {
            Debug.Log("[AltatroBulletinAgendaController]:[Open]");
            bulletinController = controller;

            if (bulletinController == null)
            {
                Debug.LogError("[AltatroBulletinAgendaController]:[Open]: bulletinController == null");
                return;
            }
            InitView();
            
            CheckRoomLocked();
            CheckUserVaildForCreatingSession();
            
            roomName.text = bulletinController.GetSpaceName();
            Debug.Log("[AltatroBulletinAgendaController]:[Open]: Room name: " + roomName.text);

            if (bulletinController.IsDynamicMeetingType())
            {
                Debug.Log("[AltatroBulletinAgendaController]:[Open]: DynamicMeetingType");
                roomType.text = LanguageManager.Instance.GetTextValue("STRING_Map_GridView_RoomType_Dynamic");
                if (portals != null)
                {
                    if (portals.Count > 0)
                    {
                        Debug.Log("[AltatroBulletinAgendaController]:[RequestDynamicSessions]: RetrieveDynamicSession");
                        // Old rows are cleared here because InitView does not rerun on refresh.
                        // The request itself replaces the list asynchronously.
                        for (int i = 0; i < listMeetingItem.Count; i++)
                        {
                            Destroy(listMeetingItem[i]);
                        }
                        listMeetingItem.Clear();
                        RetrieveDynamicSession(currentRoomToken);
                    }
                    else
                    {
                        Debug.LogError("[AltatroBulletinAgendaController]:[Open]: portals.Count <= 0");
                    }
                }
                else
                {
                    Debug.LogError("[AltatroBulletinAgendaController]:[Open]: There is no portal data");
                }
            }
            else if (bulletinController.IsPersistentMeetingType())
            {
                Debug.Log("[AltatroBulletinAgendaController]:[Open]: PersistentMeetingType");
                roomType.text = LanguageManager.Instance.GetTextValue("STRING_Map_GridView_RoomType_Persistent");
            }
            else
            {
                Debug.Log("[AltatroBulletinAgendaController]:[Open]: UnknowType");
                roomType.text = "";
            }
            
            EventBus.TriggerEvent(new TalratixBulletinAgendaUiVisibleEvent(gameObject, true));
        }

        /// <summary>
        /// Raises the hidden event before destroying this object, so listeners hear about the panel
        /// closing. After this call the controller cannot be reused.
        /// </summary>
        public void OnClickCloseBtn()
        {
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickCloseBtn]");
            EventBus.TriggerEvent(new TalratixBulletinAgendaUiVisibleEvent(gameObject, false));
            Destroy(gameObject);
        }

        /// <summary>
        /// Builds a new OrgMeetingAndTypeModel: the codes are copied from the stored org data, and
        /// the room id, token and scene come from the version currently shown. The create-session
        /// UI therefore targets that version. The event is then raised and this panel closes.
        /// </summary>
        public void OnClickCreateSession()
        {
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickCreateSession]");

            OrgMeetingAndTypeModel dataForRoom = ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.GetOrgMeetingData(currentRoomToken);
            if (dataForRoom == null)
            {
                Debug.LogError("[AltatroBulletinAgendaController]:[OnClickCreateSession]: can not get room data");
                return;
            }
            
            TalratixDynamicSessionUiModel dynamicSessionUiModel = new TalratixDynamicSessionUiModel();
            dynamicSessionUiModel.SelectedOrgMeetingData = new OrgMeetingAndTypeModel();
            dynamicSessionUiModel.SelectedOrgMeetingData.orgId = dataForRoom.orgId;
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickCreateSession]: orgId: " + dataForRoom.orgId);
            dynamicSessionUiModel.SelectedOrgMeetingData.hostCode = dataForRoom.hostCode;
            // Logs only whether the code is set, not the code itself; the partCode and token lines
            // below do the same.
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickCreateSession]: hostCode set: " + (!string.IsNullOrEmpty(dataForRoom.hostCode)).ToString());
            dynamicSessionUiModel.SelectedOrgMeetingData.partCode = dataForRoom.partCode;
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickCreateSession]: partCode set: " + (!string.IsNullOrEmpty(dataForRoom.partCode)).ToString());
            dynamicSessionUiModel.SelectedOrgMeetingData.roomId = currentRoomId;
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickCreateSession]: roomId: " + currentRoomId);
            dynamicSessionUiModel.SelectedOrgMeetingData.roomToken = currentRoomToken;
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickCreateSession]: currentRoomToken set: " + (!string.IsNullOrEmpty(currentRoomToken)).ToString());
            AltatroSuperAppPortalModel portalModel = nowPortal;
            if (portalModel != null)
            {
                // Without a sceneKey, customScene keeps the default of a new
                // OrgMeetingAndTypeModel.
                if (portalModel.sceneKey != null)
                {
                    dynamicSessionUiModel.SelectedOrgMeetingData.customScene = portalModel.sceneKey;
                }
            }
            
            dynamicSessionUiModel.SelectedOrgMeetingData.name = bulletinController.GetSpaceName();
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickCreateSession]: spaceName: " + bulletinController.GetSpaceName());
            // An unknown type leaves orgMeetingType at its default value.
            if (bulletinController.IsDynamicMeetingType())
            {
                dynamicSessionUiModel.SelectedOrgMeetingData.orgMeetingType = ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.ORG_MEETING_DYNAMIC;
            }
            else if (bulletinController.IsPersistentMeetingType())
            {
                dynamicSessionUiModel.SelectedOrgMeetingData.orgMeetingType = ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.ORG_MEETING_PERSISTENT;
            }
            if (portals.Count > 1)
            {
                dynamicSessionUiModel.isMultiVersion = true;
            }
            else
            {
                dynamicSessionUiModel.isMultiVersion = false;
            }

            // Rounds the start down to the current half hour and makes the session thirty minutes
            // long. For example, 14:10 becomes 14:00 to 14:30, and 14:47 becomes 14:30 to 15:00.
            DateTime startSelectedDate = DateTime.Now;
            if (startSelectedDate.Minute < 30)
            {
                startSelectedDate = new DateTime(startSelectedDate.Year, startSelectedDate.Month, startSelectedDate.Day, startSelectedDate.Hour, 0, 0);
            }
            else
            {
                startSelectedDate = new DateTime(startSelectedDate.Year, startSelectedDate.Month, startSelectedDate.Day, startSelectedDate.Hour, 30, 0);
            }
            DateTime endSelectedDate = startSelectedDate.AddHours(0.5f);
            dynamicSessionUiModel.MultiDaySelectedDate = startSelectedDate;
            dynamicSessionUiModel.MultiDaySelectedEndDate = endSelectedDate;
            dynamicSessionUiModel.MultiDaySelectedStartTime = startSelectedDate;
            dynamicSessionUiModel.MultiDaySelectedEndTime = endSelectedDate;
            // The default description puts the signed-in user's profile name into "{0}'s session".
            dynamicSessionUiModel.description = string.Format("{0}'s session", VRMeetingDataManager.instance.UsersData.Me.Profile.Name);
            dynamicSessionUiModel.ReminderTime = 900;
            dynamicSessionUiModel.NeedShowSessionCode = true;
            dynamicSessionUiModel.AllowGuestToContainer = true;
            dynamicSessionUiModel.isFromSpaceAgenda = true;

            Vector3 currentInFrontPosition = VRMeetingFrontMenuManager.instance.GetCurrentInFrontOfPlayerPosition(1f);
            // Keeps only the head's yaw, with pitch and roll set to zero, so the create-session UI
            // faces the user and stays upright.
            Vector3 currentInFrontRotation = new Vector3(0, VRSystem.instance.HmdManager.CameraHeadObj.transform.rotation.eulerAngles.y, 0);
            
            EventBus.TriggerEvent(new TalratixShowCreateSessionUiEvent(currentInFrontPosition, currentInFrontRotation, dynamicSessionUiModel, false));
            OnClickCloseBtn();
        }

        /// <summary>
        /// Re-runs Open with the same controller to re-query the lock state, permission and
        /// sessions. The one-time InitView reset is skipped.
        /// </summary>
        public void OnClickRefresh()
        {
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickRefresh]");
            if (bulletinController != null)
            {
                Open(bulletinController);
            }
        }

        public void OnClickOwnerBtn()
        {
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickOwnerBtn]");
            if (!ownersDialog.activeSelf)
            {
                Debug.Log("[AltatroBulletinAgendaController]:[OnClickOwnerBtn]: Open");
                ownersDialog.SetActive(true);
                // The title shows no count until a member callback appends "(n)" after the rows
                // are built.
                ownerTitleText.text = LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_SpaceOwners");
                UpdateOwners();
            }
            else
            {
                Debug.Log("[AltatroBulletinAgendaController]:[OnClickOwnerBtn]: Close");
                ownersDialog.SetActive(false);
            }
        }

        /// <summary>
        /// Destroys the previous owner rows, then requests members asynchronously. Dynamic spaces
        /// look up building members by the session's current file room token, while persistent
        /// spaces look up space members by the token of the version shown.
        /// </summary>
        private void UpdateOwners()
        {
            Debug.Log("[AltatroBulletinAgendaController]:[UpdateOwners]");
            for (int i = 0; i < listOwnerItem.Count; i++)
            {
                Destroy(listOwnerItem[i]);
            }

            listOwnerItem.Clear();

            if (bulletinController.IsDynamicMeetingType())
            {
                Debug.Log("[AltatroBulletinAgendaController]:[UpdateOwners]: DynamicMeetingType");
                string roomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetBuildingMembers(roomToken, GetBuildingMemberComplete, GetBuildingMemberFailed);
            }
            else if (bulletinController.IsPersistentMeetingType())
            {
                Debug.Log("[AltatroBulletinAgendaController]:[UpdateOwners]: PersistentMeetingType");
                ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetSpaceMembers(currentRoomToken, GetSpaceMemberComplete, GetSpaceMemberFailed);
            }
            else
            {
                Debug.LogError("[AltatroBulletinAgendaController]:[UpdateOwners]: UnknowType");
            }
        }
        
        private void GetBuildingMemberFailed(ErrorResponse errorRes)
        {
            Debug.LogError("[AltatroBulletinAgendaController]:[OnGetBuildingMemberFailed] : " + errorRes.Msg);
        }

        /// <summary>
        /// Adds a row for each member whose roles contain "building_owner" and whose acc_id is
        /// non-empty, then writes the count into the title. A null payload or member list only
        /// logs.
        /// </summary>
        private void GetBuildingMemberComplete(TalratixBuildingMembers buildingMembers)
        {
            if (buildingMembers == null || buildingMembers.building_members == null)
            {
                Debug.LogError("[AltatroBulletinAgendaController]:[GetBuildingMemberComplete]: buildingMembers is null");
                return;
            }

            foreach (var _member in buildingMembers.building_members)
            {
                if (_member.roles.Contains("building_owner"))
                {
                    if (!string.IsNullOrEmpty(_member.acc_id))
                    {
                        CloneOwners(_member.name, _member.email, _member.headIconDataUrl);
                    }
                }
            }
            Debug.Log("[AltatroBulletinAgendaController]:[GetBuildingMemberComplete]: owners: " + listOwnerItem.Count.ToString());
            ownerTitleText.text = LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_SpaceOwners") + "(" + listOwnerItem.Count.ToString() + ")";
        }
        
        private void GetSpaceMemberFailed(ErrorResponse errorRes)
        {
            Debug.LogError("[AltatroBulletinAgendaController]:[GetSpaceMemberFailed] : " + errorRes.Msg);
        }

        /// <summary>
        /// Same filtering as the building callback but with the "space_owner" role: members without
        /// an account id are skipped, and the title shows the final count.
        /// </summary>
        private void GetSpaceMemberComplete(TalratixSpaceMembers talratixMembers)
        {
            Debug.Log("[AltatroBulletinAgendaController]:[GetSpaceMemberComplete]");
            if (talratixMembers == null || talratixMembers.space_members == null)
            {
                Debug.LogError("[AltatroBulletinAgendaController]:[GetSpaceMemberComplete]: talratixMembers is null");
                return;
            }
            
            foreach (var _member in talratixMembers.space_members)
            {
                if (_member.roles.Contains("space_owner"))
                {
                    if (!string.IsNullOrEmpty(_member.acc_id))
                    {
                        CloneOwners(_member.name, _member.email, _member.headIconDataUrl);
                    }
                }
            }
            Debug.Log("[AltatroBulletinAgendaController]:[GetSpaceMemberComplete]: owners: " + listOwnerItem.Count.ToString());
            ownerTitleText.text = LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_SpaceOwners") + "(" + listOwnerItem.Count.ToString() + ")";
        }

        /// <summary>
        /// Places the clone under the template's parent, attaches an owner view at runtime, fills
        /// it with the given name, email and image URL, activates it and records it for later
        /// cleanup and counting.
        /// </summary>
        private void CloneOwners(string name, string email, string urlImage)
        {
            GameObject cloneObj = Instantiate(ownerItem);
            cloneObj.transform.SetParent(ownerItem.transform.parent);
            cloneObj.transform.localScale = new Vector3(1, 1, 1);
            cloneObj.transform.localPosition = new Vector3(1, 1, -1);
            cloneObj.transform.localRotation = Quaternion.identity;
            cloneObj.AddComponent<AltatroBulletinAgendaOwnerView>();
            cloneObj.GetComponent<AltatroBulletinAgendaOwnerView>().SetData(name, email, urlImage);
            cloneObj.SetActive(true);
            listOwnerItem.Add(cloneObj);
        }

        /// <summary>
        /// Dynamic spaces go through an asynchronous validation guarded by isCheckingEnterSpace.
        /// Persistent spaces use the container or persistent validation without that guard. Unknown
        /// types only log.
        /// </summary>
        public void OnClickEnterBtn()
        {
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickEnterBtn]");
            if (bulletinController == null)
            {
                Debug.LogError("[AltatroBulletinAgendaController]:[OnClickEnterBtn]: bulletinController == null, return");
                return;
            }

            if (isCheckingEnterSpace)
            {
                Debug.Log("[AltatroBulletinAgendaController]:[OnClickEnterBtn]: Checking Enter Space");
                return;
            }

            if (bulletinController.IsDynamicMeetingType())
            {
                Debug.Log("[AltatroBulletinAgendaController]:[OnClickEnterBtn]: Dynamic space");
                isCheckingEnterSpace = true;
                ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.CheckUserValidationOfCurrentDynamicSpace(currentRoomToken, CheckValidationOfDynamicSpaceSuccess, CheckValidationOfDynamicSpaceError);
            }
            else if (bulletinController.IsPersistentMeetingType())
            {
                Debug.Log("[AltatroBulletinAgendaController]:[OnClickEnterBtn]: Persistent space");
                ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.CheckUserValidationOfContainerOrPersistentSpace(currentRoomToken, OnRetrieveUserValidationInOrgMeetingComplete, OnRetrieveUserValidationInOrgMeetingFailed);
            }
            else
            {
                Debug.LogError("[AltatroBulletinAgendaController]:[OnClickEnterBtn]: Un know space type");
            }
        }

        private void CheckValidationOfDynamicSpaceError(string msg)
        {
            Debug.LogError("[AltatroBulletinAgendaController]:[CheckValidationOfDynamicSpaceError]: " + msg);
            isCheckingEnterSpace = false;
        }

        /// <summary>
        /// Clears the in-flight flag first so a later click can retry. False opens the join-session
        /// input dialog for the current portal. True transits directly when the don't-show-again
        /// option is stored, otherwise it opens the confirmation dialog.
        /// </summary>
        private void CheckValidationOfDynamicSpaceSuccess(bool bValid)
        {
            Debug.Log("[AltatroBulletinAgendaController]:[CheckValidationOfDynamicSpaceSuccess]: " + bValid.ToString());
            isCheckingEnterSpace = false;
            if (!bValid)
            {
                Debug.Log("[AltatroBulletinAgendaController]:[CheckValidationOfDynamicSpaceSuccess]: open input dialogue");
                joinSessionInputDialog.GetComponent<AltatroCalendarInputJoinSessionController>().SetKeyBoardScale(0.001f);
                joinSessionInputDialog.GetComponent<AltatroCalendarInputJoinSessionController>().OpenPanel(nowPortal);
            }
            else
            {
                Debug.Log("[AltatroBulletinAgendaController]:[CheckValidationOfDynamicSpaceSuccess]: open door portal");
                // The same "TalratixJoinSpaceBulletinAgenda" key is read in the persistent path
                // and written by OnClickConfirmEnterSpaceDialogue. The optionResult out value is
                // not used.
                if (VRMeetingDialogManager.instance.GetDontShowAgain("TalratixJoinSpaceBulletinAgenda", 
                                                                     out string optionResult))
                {
                    Debug.Log("[AltatroBulletinAgendaController]:[CheckValidationOfDynamicSpaceSuccess]" +
                              ": Don't show dialogue again");
                    EventBus.TriggerEvent(new AltatroUseSuperAppPortalTransitToOtherRoomEvent(nowPortal, null));
                    OnClickCloseBtn();
                }
                else
                {
                    OpenCheckingEnterSpaceDialogue();
                }
                
            }
        }
        
        /// <summary>
        /// Despite the parameter name, true is treated as allowed and leads into the same transit
        /// or confirmation flow as a valid dynamic space. False shows the access-invalid
        /// notification.
        /// </summary>
        private void OnRetrieveUserValidationInOrgMeetingComplete(bool inValid)
        {
            Debug.Log("[AltatroBulletinAgendaController][OnRetrieveUserValidationInOrgMeetingComplete][Enter] inValid : " + inValid.ToString());
            if (inValid)
            {
                if (VRMeetingDialogManager.instance.GetDontShowAgain("TalratixJoinSpaceBulletinAgenda",
                                                                     out string optionResult))
                {
                    Debug.Log("[AltatroBulletinAgendaController]:[CheckValidationOfDynamicSpaceSuccess]: Don't show dialogue again");
                    EventBus.TriggerEvent(new AltatroUseSuperAppPortalTransitToOtherRoomEvent(nowPortal, null));
                    OnClickCloseBtn();
                }
                else
                {
                    OpenCheckingEnterSpaceDialogue();
                }
            }
            else
            {
                Debug.LogError("[AltatroBulletinAgendaController][OnRetrieveUserValidationInOrgMeetingComplete] This account is not valid");
                VRMeetingNotificationManager.instance.ShowAccessInvalidNotification();
            }
        }

        
        /// <summary>
        /// A failed request shows the same access-invalid notification as an invalid account, so
        /// the user cannot tell the two apart.
        /// </summary>
        private void OnRetrieveUserValidationInOrgMeetingFailed(string inErr)
        {
            Debug.LogError("[AltatroBulletinAgendaController][OnRetrieveUserValidationInOrgMeetingFailed] Err : " + inErr);
            VRMeetingNotificationManager.instance.ShowAccessInvalidNotification();
        }

        /// <summary>
        /// The texts are filled just before activation so the dialog shows the current language.
        /// Both the title and content templates get the space name as {0}.
        /// </summary>
        private void OpenCheckingEnterSpaceDialogue()
        {
            Debug.Log("[AltatroBulletinAgendaController]:[OpenCheckingEnterSpaceDialogue]");
            checkingEnterSpaceDialogue.text = LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_DontShow");
            cancelEnterSpaceDialogue.text = LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_CancelButton");
            confirmEnterSpaceDialogue.text = LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_EnterButton");
            titleCheckingEnterSpaceDialogue.text = String.Format(LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_Title"), bulletinController.GetSpaceName());
            contentCheckingEnterSpaceDialogue.text = String.Format(LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_Content"), bulletinController.GetSpaceName());
            askSessionEnterDialog.SetActive(true);
        }
        
        /// <summary>
        /// Only records the checkbox state. Nothing is saved until the user confirms.
        /// </summary>
        public void OnClickDontAskAgain(bool bCheck)
        {
            Debug.Log("[AltatroDashboardController]:[OnClickDontAskAgain]: " + bCheck);
            isDontShowAgain = bCheck;
        }
        
        public void OnClickCancelEnterSpaceDialogue()
        {
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickCancelEnterSpaceDialogue]");
            askSessionEnterDialog.SetActive(false);
            // Resetting the flag means a later confirm saves the preference only if the box is
            // ticked again.
            isDontShowAgain = false;
        }
        
        /// <summary>
        /// With a portal, it saves the don't-show-again choice if ticked, raises the transit event
        /// for the current version and closes the panel. Without a portal it only logs and the
        /// dialog stays open.
        /// </summary>
        public void OnClickConfirmEnterSpaceDialogue()
        {
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickConfirmEnterSpaceDialogue]");
            if (nowPortal != null)
            {
                if (isDontShowAgain)
                {
                    Debug.Log("[AltatroBulletinAgendaController]:[OnClickConfirmEnterSpaceDialogue]: save dont show again");
                    VRMeetingDialogManager.instance.SaveDontShowAgain("TalratixJoinSpaceBulletinAgenda",
                                                                      true,
                                                                  "DialogOptionOk", null);
                }

                EventBus.TriggerEvent(new AltatroUseSuperAppPortalTransitToOtherRoomEvent(nowPortal, null));
                OnClickCloseBtn();
            }
            else
            {
                Debug.Log("[AltatroBulletinAgendaController]:[OnClickConfirmEnterSpaceDialogue]: Error: Portal is null");
            }
        }

        /// <summary>
        /// The bounds check stops at the last version. For example, with 3 portals index 1 may
        /// advance (2 &lt; 3), but index 2 may not. SetPageIndex reads nowIndex after ShowNext, so
        /// it reflects whatever index the controller now holds.
        /// </summary>
        public void OnClickNextBtn()
        {
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickNextBtn]");
            if (bulletinController == null)
            {
                Debug.LogError("[AltatroBulletinAgendaController]:[OnClickNextBtn]: bulletinController == null");
                return;
            }

            if (nowIndex + 1 < portals.Count)
            {
                Debug.Log("[AltatroBulletinAgendaController]:[OnClickNextBtn]: Next version: " + (nowIndex + 1).ToString());
                bulletinController.ShowNext();
                SetPageIndex();
            }
        }

        public void OnClickPreBtn()
        {
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickPreBtn]");
            if (bulletinController == null)
            {
                Debug.LogError("[AltatroBulletinAgendaController]:[OnClickPreBtn]: bulletinController == null");
                return;
            }
            // The mirror check stops at the first version, so index 0 never calls ShowPrev.
            if (nowIndex - 1 >= 0)
            {
                Debug.Log("[AltatroBulletinAgendaController]:[OnClickNextBtn]: Pre version: " + (nowIndex - 1).ToString());
                bulletinController.ShowPrev();
                SetPageIndex();
            }
        } 

        /// <summary>
        /// Resets every dot to Normal and highlights the one at nowIndex. Each dot needs children
        /// named "Normal" and "Highlight", and there must be a dot at that index. With 3 portals,
        /// index 0 shows only next, index 2 shows only previous, and index 1 shows both.
        /// </summary>
        private void SetPageIndex()
        {
            Debug.Log("[AltatroBulletinAgendaController]:[SetPageIndex]");
            
            for (int i = 0; i < listPageIcon.Count; i++)
            {
                listPageIcon[i].transform.Find("Normal").gameObject.SetActive(true);
                listPageIcon[i].transform.Find("Highlight").gameObject.SetActive(false);
            }

            listPageIcon[nowIndex].transform.Find("Normal").gameObject.SetActive(false);
            listPageIcon[nowIndex].transform.Find("Highlight").gameObject.SetActive(true);
            
            Debug.Log("[AltatroBulletinAgendaController]:[SetPageIndex]: nowIndex: " + nowIndex.ToString());
            if (nowIndex == 0)
            {
                preBtn.SetActive(false);
                nextBtn.SetActive(true);            
            }
            else if (nowIndex == portals.Count - 1)
            {
                preBtn.SetActive(true);
                nextBtn.SetActive(false);
            }
            else
            {
                preBtn.SetActive(true);
                nextBtn.SetActive(true);
            }

            // The version label is re-read after every page change so it follows the shown
            // version.
            roomVersion.text = currentVersionName;
        }
    }
}
