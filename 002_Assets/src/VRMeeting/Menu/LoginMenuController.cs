using CommonComponent;
using SmartLocalization;
using UnityEngine;
using VRMeeting.AddressBook;
using VRMeeting.Altatro.BusinessCommunity;
using VRMeeting.Altatro.Events;
using VRMeeting.Altatro.Portal;
using VRMeeting.Altatro.TALRATIX.OMC;
using VRMeeting.Data;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.UI;
using VRMeeting.Multiplayer;
using VRMeeting.SessionState;
using VRMeeting.Users;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The login screen: the user name, room ID and password the user enters, checked by the meeting web service.
    /// A sign-in keeps the user, the account's token and the room for the rest of the app, opens the account's
    /// FriendGraph session and business community, keeps the user's business account (their OMC record, their
    /// organisations' rooms, the room's organisation and whether the room is a container space), then joins the meeting
    /// room and closes the screen; a refusal shows the view's error text.
    /// Leaving the room for a cause leaves the meeting room; a portal's room is entered the same way once the room is
    /// left for it, and the screen comes back when the user leaves the room to choose a space.
    /// </summary>
    public class LoginMenuController : MenuController
    {
        [SerializeField]
        private GameObject lobbySettingMenuPrefab;

        private LoginMenuView loginMenuView;

        private LobbySettingMenuController lobbySettingMenu;

        private string userName = string.Empty;

        private string roomId = string.Empty;

        private string password = string.Empty;

        private bool isWebBrowserOn = true;

        protected override void SetMenuView(MenuView view)
        {
            loginMenuView = view as LoginMenuView;
        }

        protected override void CreateMenuModel()
        {
        }

        // The screen is closed while the user is in a room: it hears the portals and the app's states while it lives.
        protected override void Awake()
        {
            base.Awake();
            EventBus.StartListeningEvent<AltatroUseSuperAppPortalTransitToOtherRoomEvent>(OnUseSuperAppPortalTransitToOtherRoom);
            EventBus.StartListeningEvent<LeaveRoomCauseEvent>(OnLeaveRoomCause);
            EventBus.StartListeningEvent<StateToChangeEvent>(OnStateToChange);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            EventBus.StopListeningEvent<AltatroUseSuperAppPortalTransitToOtherRoomEvent>(OnUseSuperAppPortalTransitToOtherRoom);
            EventBus.StopListeningEvent<LeaveRoomCauseEvent>(OnLeaveRoomCause);
            EventBus.StopListeningEvent<StateToChangeEvent>(OnStateToChange);
        }

        private void OnEnable()
        {
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));
            loginMenuView.ChangeLanguage();
            loginMenuView.SetVersionText(Version.GetFullVersion());
            loginMenuView.SetUserNameTextBoxFocus();
            loginMenuView.SetWebBrowserToggleBtnOnOff(isWebBrowserOn);
            SetLoggingIn(false);
        }

        private void OnDisable()
        {
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
        }

        public void OnUserNameInputChanged(string text)
        {
            userName = text;
            loginMenuView.SetUserNameTextBoxFocus();
            loginMenuView.SetUserNameText(text);
        }

        public void OnRoomIdInputChanged(string text)
        {
            roomId = text;
            loginMenuView.SetRoomIdTextBoxFocus();
            loginMenuView.SetRoomIdInputText(text);
        }

        public void OnPasswordInputChanged(string text)
        {
            password = text;
            loginMenuView.SetPasswordTextBoxFocus();
            loginMenuView.SetPasswordInputText(text);
        }

        public void OnLoginButtonClicked()
        {
            Debug.Log("[LoginMenuController][OnLoginButtonClicked] user: " + userName + ", room: " + roomId);
            EventBus.TriggerEvent(new MenuItemSelectEvent());
            SetLoggingIn(true);
            LoginInputModel data = new LoginInputModel { userName = userName, roomId = roomId, password = password };
            StartCoroutine(new VrMeetingWebServiceHelper().LoginRequest(data, OnLoginSuccess, OnLoginFailed));
        }

        private void OnLoginSuccess(string json)
        {
            LoginOutputModel result = JsonUtility.FromJson<LoginOutputModel>(json);
            Debug.Log("[LoginMenuController][OnLoginSuccess] account: " + result.accountId + ", room: " + result.roomId + ", host: " + result.isHost);

            VRMeetingDataManager.instance.UsersData.Me.Profile.Id = result.accountId;
            VRMeetingDataManager.instance.UsersData.Me.Profile.Name = result.name;
            VRMeetingDataManager.instance.UsersData.Me.Profile.ViveportToken = result.accessToken;
            VRMeetingDataManager.instance.UsersData.Me.IsHost = result.isHost;
            VRMeetingDataManager.instance.UsersData.Me.UserPaidType = result.paidType;
            VRMeetingDataManager.instance.SessionData.CurrentFileRoomData = JsonUtility.FromJson<FileRoomData>(json);
            VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData = new MeetingRoomData { IsHost = result.isHost, AuthenticationCode = result.hostCode };
            SocialManager.instance.SetSignInAccount(result.accountId, result.accessToken);
            EventBus.TriggerEvent(new StateToChangeEvent(States.LogIn));
            VRMeetingAddressBookDataManager.instance.InitFriendGraphSession();
            VRMeetingTALRATIXCommunityManager.instance.InitBusinessFriendGraphSession();
            VRMeetingTALRATIXCommunityManager.instance.GetIsUserAgreeUseCommunityService(VRMeetingTALRATIXCommunityManager.instance.RetrieveCurrentUser);

            // The business account before the room opens: the user's OMC record (their organisations), then their organisations' rooms.
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetUserInfoByAccountId(new[] { result.accountId }, OnGetUserInfoComplete, error => RetrieveOrgMeetings());
        }

        private void OnGetUserInfoComplete(TalratixUserInfos infos)
        {
            User me = VRMeetingDataManager.instance.UsersData.Me;
            me.MyTalratixUserInfo = infos.members.Find(info => info.acc_id == me.Profile.Id);
            RetrieveOrgMeetings();
        }

        /// <summary>The room's organisation is the one whose rooms hold its token (none for a room of no organisation).</summary>
        private void RetrieveOrgMeetings()
        {
            VRMeetingAltatroForBusinessManager business = ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance;
            business.RetrieveOrgMeetings(() =>
            {
                User me = VRMeetingDataManager.instance.UsersData.Me;
                FileRoomData room = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData;
                OrgMeetingAndTypeModel meeting = business.GetOrgMeetingData(room.token);
                TalratixOrgInfoBasic org = meeting != null && me.MyTalratixUserInfo != null ? me.MyTalratixUserInfo.org.Find(o => o.org_id == meeting.orgId) : null;
                me.Profile.OrgId = meeting != null ? meeting.orgId : null;
                me.Profile.OrgName = org != null ? org.name : null;
                room.isContainer = business.IsMeetingOrgTypeContainer(room.token);
                OpenRoom();
            }, error => OpenRoom());
        }

        /// <summary>The room opens once its organisation is known (its live captions follow its AI switches): the app is in the meeting.</summary>
        private void OpenRoom()
        {
            VRMeetingMultiplayerManager.instance.JoinRoom(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId);
            EventBus.TriggerEvent(new StateToChangeEvent(States.InMeeting));
            Close();
        }

        /// <summary>The app leaves the room for the cause given: the meeting room is left (its captions and voice room with it), and the app is in the lobby.</summary>
        private void OnLeaveRoomCause(LeaveRoomCauseEvent theEvent)
        {
            Debug.Log("[LoginMenuController][OnLeaveRoomCause] " + theEvent.cause);
            VRMeetingMultiplayerManager.instance.LeaveRoom();
            EventBus.TriggerEvent(new StateToChangeEvent(States.SceneLobby));
        }

        /// <summary>A portal or door (to a dynamic session, its room): the room is left for it, and its room is entered as a sign-in enters one.</summary>
        private void OnUseSuperAppPortalTransitToOtherRoom(AltatroUseSuperAppPortalTransitToOtherRoomEvent theEvent)
        {
            AltatroSuperAppPortalModel portal = theEvent.portalModel;
            Debug.Log("[LoginMenuController][OnUseSuperAppPortalTransitToOtherRoom] room: " + portal.RoomId + ", scene: " + portal.sceneKey);
            EventBus.TriggerEvent(new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.Portal));
            VRMeetingDataManager.instance.SessionData.CurrentFileRoomData = new FileRoomData { roomId = portal.RoomId, token = portal.RoomToken, customScene = portal.sceneKey };
            VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData = new MeetingRoomData();
            VRMeetingDataManager.instance.UsersData.Me.IsHost = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.IsHost;
            RetrieveOrgMeetings();
        }

        /// <summary>Leaving the room to choose a space brings the screen back, where another room is entered.</summary>
        private void OnStateToChange(StateToChangeEvent theEvent)
        {
            if (theEvent.stateToTransit == (int)States.SPACE_CHOOSING)
            {
                Open();
            }
        }

        private void OnLoginFailed(string error)
        {
            Debug.LogWarning("[LoginMenuController][OnLoginFailed] " + error);
            SetLoggingIn(false);
            loginMenuView.SetErrorMessageText(LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenu_ErrorMsg_Incorrect"));
        }

        private void SetLoggingIn(bool loggingIn)
        {
            loginMenuView.SetLogingLoadingCircleActive(loggingIn);
            loginMenuView.SetLoginButtonActive(!loggingIn);
        }

        public void OnSettingButtonClicked()
        {
            EventBus.TriggerEvent(new MenuItemSelectEvent());
            if (null == lobbySettingMenu)
            {
                lobbySettingMenu = Instantiate(lobbySettingMenuPrefab, transform).GetComponent<LobbySettingMenuController>();
            }
            lobbySettingMenu.Open();
        }

        public void OnWebBrowserToggleButtonClicked()
        {
            isWebBrowserOn = !isWebBrowserOn;
            loginMenuView.SetWebBrowserToggleBtnOnOff(isWebBrowserOn);
        }

        public void OnAzureLocalServerYellowZoneButtonClicked()
        {
            loginMenuView.SetAzureLocalServerYellowZoneSelected();
        }

        public void OnAwsDevServerButtonClicked()
        {
            loginMenuView.SetAwsDevServerSelected();
        }

        public void OnAwsStgServerButtonClicked()
        {
            loginMenuView.SetAwsStgServerSelected();
        }

        public void OnAwsPrdServerButtonClicked()
        {
            loginMenuView.SetAwsPrdServerSelected();
        }

        public void OnPhotonServerLocalYellowZoneButtonClicked()
        {
            loginMenuView.SetPhotonServerLocalYellowZoneSelected();
        }

        public void OnPhotonServerOfficialButtonClicked()
        {
            loginMenuView.SetPhotonServerOfficialSelected();
        }
    }
}
