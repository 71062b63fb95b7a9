/*
 * Drives the user profile panel. On Start it fills the view from the local user's data and
 * previews the current avatar. It also asks over the event bus for organization building info and
 * hides the loading indicator when the first reply arrives. Buttons open child dialogs (name
 * editor, building switcher, avatar web creator, calibration menu, status drop-down); the switcher
 * and avatar creator hide the profile content, and their close callbacks show it again. Closing
 * tears down child dialogs first, and when the avatar creator is open the isPanelClosing flag lets
 * its close callback finish destroying this panel. Recalibration rebuilds the self avatar, and
 * isGeneratingAvatar links that rebuild to the avatar created or failed events that clear the
 * loading indicator.
 */
#region

using System;
using VRMeeting.Data;
using VRMeeting.Events;
using VRMeeting.Events.AvatarEvents;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Events.UsersProfile;
using VRMeeting.Events.UserName;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.UI;
using VRMeeting.Altatro.Dashboard;
using VRMeeting.Altatro.TALRATIX.OMC;
using CommonComponent;
using UnityEngine;
using UnityEngine.UI;
using VRAvatar.AvatarData;
using VRMeeting.Multiplayer;
using VRMeeting.NewLobby.DressingRoom;
using VRMeeting.Users;
using zipTie;

#endregion

namespace VRMeeting.UsersProfile {
  public class UserProfilePanelController : MonoBehaviour {
    private static readonly string TAG = "UserProfilePanelController";
    [SerializeField] private UserProfilePanelView panelView;
    [SerializeField] private EditNameDialogController editNameDialogController;
    [SerializeField] private GameObject avatarWebDialogPrefab;
    [SerializeField] private Transform avatarWebViewSpawnTransform;
    [SerializeField] private UserProfileAvatarController avatarController;
    [SerializeField] private GameObject switchOrgDialogPrefab;
    [SerializeField] private Transform switchOrgDialogSpawnTransform;
    [SerializeField] private Transform calibrationMenuSpawnTransform;
    [SerializeField] private GameObject calibrationMenuPrefab;
    [SerializeField] private PanelHeightAdjustController heightAdjustController;
    [SerializeField] private UserStatusDropDownController userStatusController;
    [SerializeField] private RoleTypeLocalizationHelper roleTypeHelper;
    
    /// <summary>
    /// Set only by GenerateAvatar. While true, the next local avatar created or failed event clears
    /// the loading indicator and resets the flag. The preview built in Start leaves it false, so
    /// events from that preview do not touch the indicator.
    /// </summary>
    private bool isGeneratingAvatar;
    private CalibrationController calibrationController;
    private SwitchBuildingPanelController switchOrgDialogController;
    private AvatarWebPanelController avatarWebPanelController;
    /// <summary>
    /// Set by OnCloseBtnClick. When the avatar web panel is open, its close callback then finishes
    /// closing this panel instead of returning to the profile view.
    /// </summary>
    private bool isPanelClosing;

    private void OnEnable() {
      EventBus.StartListeningEvent<UpdateUserNameEvent>(OnUpdateUserName);
      EventBus.StartListeningEvent<CreateAvatarEvent>(OnAvatarCreateEvent);
      EventBus.StartListeningEvent<LoadAvatarFailedEvent>(OnLoadAvatarFailedEvent);
      // OnResponseUserOrgInfoData removes this subscription itself after the first reply, so only
      // one response is applied per panel.
      EventBus.StartListeningEvent<ResponseUserOrgInfoDataEvent>(OnResponseUserOrgInfoData);
      // Announces focus under this GameObject's name; OnDisable announces leaving focus under the
      // same name.
      EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));
    }

    private void OnDisable() {
      EventBus.StopListeningEvent<UpdateUserNameEvent>(OnUpdateUserName);
      EventBus.StopListeningEvent<CreateAvatarEvent>(OnAvatarCreateEvent);
      EventBus.StopListeningEvent<LoadAvatarFailedEvent>(OnLoadAvatarFailedEvent);
      EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
    }

    private void Start() {
      Debug.Log($"[{TAG}::Start]");
      VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerWithDelay(transform);
      panelView.SetMobileCloseBtnActive(false);
      panelView.SetCloseBtnActive(true);
      var user = VRMeetingDataManager.instance.UsersData.Me;
      panelView.SetUserProfilePanelActive(true);
      // Stays hidden until UpdateOrgMeetingInfo receives a non-empty meeting list, and stays
      // hidden if that list is null or empty.
      panelView.SetSwitchBuildBtnActive(false);
      panelView.SetCalibrateBtnActive(!VRSystem.instance.IsNonVRMode);
      isGeneratingAvatar = false;
      var avatarData = VRMeetingAvatarCreatorManager.instance.CurrentAvatarData;
      // Builds the in-panel preview from the creator manager's current avatar data. It does not
      // set isGeneratingAvatar, so created events for this preview leave the loading indicator
      // alone.
      avatarController.GenerateAvatar(avatarData);
      // Height adjustment is off except while the calibration menu is open:
      // GenerateCalibrationMenu turns it on and the menu's end callback turns it off.
      heightAdjustController.enabled = false;
      userStatusController.StatusChangedCallback = OnStatusChanged;
      // Stays on until OnResponseUserOrgInfoData hides it.
      panelView.SetLoadingObjActive(true);
      var talratixUserInfo = user.MyTalratixUserInfo;
      // With org user info, the panel shows email, organization and role, and name saves drive the
      // loading indicator through OnSavingUserName. Without it, only the profile name is filled,
      // the other fields read "-", and no save callback is wired.
      if (talratixUserInfo != null) {
        // Logged values pass through GetHideString instead of being written raw.
        Debug.Log($"[{TAG}::Start] talratixUserInfo name: {SyncStringUtils.GetHideString(talratixUserInfo.name)}, " +
                  $"email: {SyncStringUtils.GetHideString(talratixUserInfo.email)}, " +
                  $"title: {SyncStringUtils.GetHideString(talratixUserInfo.job_title)}");
        panelView.SetEditNameBtnActive(true);
        panelView.SetUserInfo(talratixUserInfo);
        panelView.SetOrganization(user.Profile.OrgName);
        roleTypeHelper.SetOrgRole(talratixUserInfo, user.Profile.OrgId);
        editNameDialogController.Initialize(talratixUserInfo.name);
        editNameDialogController.SaveUserNameCallback = OnSavingUserName;
      }
      else {
        Debug.Log($"[{TAG}::Start] userName: " +
                  $"{SyncStringUtils.GetHideString(user.Profile.Name)}");
        panelView.SetEditNameBtnActive(true);
        panelView.SetUserInfo(user);
        editNameDialogController.Initialize(user.Profile.Name);
      }

      // The reply is handled by OnResponseUserOrgInfoData.
      EventBus.TriggerEvent(new RequestUserOrgInfoDataEvent());
      EventBus.TriggerEvent(new UserProfilePanelOpenEvent(this));
    }

    public void OnCloseBtnClick() {
      Debug.Log($"[{TAG}::OnCloseBtnClick]");
      isPanelClosing = true;
      if (switchOrgDialogController != null) {
        Destroy(switchOrgDialogController.gameObject);
        switchOrgDialogController = null;
      }

      if (calibrationController != null) {
        Destroy(calibrationController.gameObject);
        calibrationController = null;
      }

      // The status drop-down is closed before each action that leaves or covers the profile
      // content.
      if (userStatusController.IsOpened()) {
        userStatusController.Close();
      }

      // With the avatar web panel open, destroying this panel is deferred: when
      // OnAvatarCreaterWebViewClose runs, it sees isPanelClosing, raises the close event and
      // destroys this object.
      if (avatarWebPanelController != null) {
        avatarWebPanelController.OnCloseBtnClick();
      }
      else {
        EventBus.TriggerEvent(new UserProfilePanelCloseEvent(this));
        // Unity destroys the object at the end of the frame, so the rebound event below still
        // fires.
        Destroy(gameObject);
      }
      
      // Raised on both paths, including when closing is still waiting on the avatar web panel.
      EventBus.TriggerEvent(new ReboundDashboardEvent());
    }

    public void OnSignOutBtnClick() {
      Debug.Log($"[{TAG}::OnSignOutBtnClick]");
    }

    public void OnEditNameBtnClick() {
      Debug.Log($"[{TAG}::OnEditNameBtnClick]");
      if (userStatusController.IsOpened()) {
        userStatusController.Close();
      }
      
      editNameDialogController.Open();
    }

    public void OnSwitchBuildBtnClick() {
      Debug.Log($"[{TAG}::OnSwitchBuildBtnClick]");
      if (userStatusController.IsOpened()) {
        userStatusController.Close();
      }
      
      // The profile content comes back through OnSwitchDialogClose, while a selection closes the
      // whole panel through OnSelectResult.
      panelView.SetUserProfilePanelActive(false);
      
      var dialog = Instantiate(switchOrgDialogPrefab, switchOrgDialogSpawnTransform);
      switchOrgDialogController = dialog.GetComponent<SwitchBuildingPanelController>();
      switchOrgDialogController.CloseDialogCallback = OnSwitchDialogClose;
      switchOrgDialogController.SelectResultCallback = OnSelectResult;
      switchOrgDialogController.SetAsChildPanel();
    }

    public void OnChangeAvatarBtnClick() {
      Debug.Log($"[{TAG}::OnChangeAvatarBtnClick]");
      if (userStatusController.IsOpened()) {
        userStatusController.Close();
      }
      panelView.SetUserProfilePanelActive(false);

      // Only one avatar web panel exists at a time; a second click while one is open only hides
      // the profile content again.
      if (avatarWebPanelController == null) {
        var dialog = Instantiate(avatarWebDialogPrefab, avatarWebViewSpawnTransform, false);
        avatarWebPanelController = dialog.GetComponent<AvatarWebPanelController>();
        avatarWebPanelController.ClosePanelCallback = OnAvatarCreaterWebViewClose;
        avatarWebPanelController.SetAsChildPanel();
      }
    }

    public void OnZoomInAvatarBtnClick() {
      Debug.Log($"[{TAG}::OnZoomInAvatarBtnClick]");
      avatarController.SetZoomIn(true);
    }

    public void OnZoomOutAvatarBtnClick() {
      Debug.Log($"[{TAG}::OnZoomOutAvatarBtnClick]");
      avatarController.SetZoomIn(false);
    }

    public void OnCalibrationBtnClick() {
      if (userStatusController.IsOpened()) {
        userStatusController.Close();
      }
      
      EventBus.TriggerEvent(new TelemetryClickDressingRoomButtonEvent("Calibrate"));
      // Runs after the calibration menu has been destroyed. Nothing happens if the user did not
      // save or no self avatar exists; GenerateAvatar reads SelfAvatar's transform, so that check
      // must come first.
      GenerateCalibrationMenu(isSaveData => {
        if (isSaveData && VRMeetingAvatarManager.instance.SelfAvatar != null) {
          // Cleared by OnAvatarCreateEvent or OnLoadAvatarFailedEvent once the rebuilt local
          // avatar finishes or fails, because GenerateAvatar sets isGeneratingAvatar.
          panelView.SetLoadingObjActive(true);
          EventBus.TriggerEvent(new TelemetryClickDressingRoomButtonEvent("Save standing calibration height"));
          var standPoseHmdHeight = VRMeetingDataManager.instance.UsersData.Me.StandPoseHmdHeight;
          var sitPoseHmdHeight = VRMeetingDataManager.instance.UsersData.Me.SitPoseHmdHeight;
          Debug.Log(string.Format("{0}::GenerateCalibrationMenu ReCalibration to height {1}", TAG, standPoseHmdHeight));
          GenerateAvatar();
          // Passes both stored heights to the multiplayer manager after the local rebuild has
          // started.
          VRMeetingMultiplayerManager.instance.SendStandingHeightUpdateMessage(standPoseHmdHeight, sitPoseHmdHeight);
        }
      });
    }

    /// <summary>
    /// Name-save callback from the edit dialog: true shows the loading indicator and false hides
    /// it.
    /// </summary>
    private void OnSavingUserName(bool isStart) {
      panelView.SetLoadingObjActive(isStart);
    }

    /// <summary>
    /// Avatar web panel close callback. The web panel is destroyed and the profile content shown
    /// first, and a pending close from OnCloseBtnClick takes precedence over both results.
    /// Otherwise a returned avatar replaces the preview, and a null result hides the loading
    /// indicator.
    /// </summary>
    private void OnAvatarCreaterWebViewClose(VRAvatarData avatarData) {
      Debug.Log($"[{TAG}::OnAvatarCreaterWebViewClose]");
      if (avatarWebPanelController != null) {
        Destroy(avatarWebPanelController.gameObject);
        avatarWebPanelController = null;
      }
      panelView.SetUserProfilePanelActive(true);
      if (avatarData != null) {
        if (isPanelClosing) {
          EventBus.TriggerEvent(new UserProfilePanelCloseEvent(this));
          Destroy(gameObject);
          return;
        }
        // The loading indicator is left unchanged on this path.
        avatarController.GenerateAvatar(avatarData);
      }
      else {
        if (isPanelClosing) {
          EventBus.TriggerEvent(new UserProfilePanelCloseEvent(this));
          Destroy(gameObject);
          return;
        }
        // Cancel avatar generation, so close loading indicator.
        panelView.SetLoadingObjActive(false);
      }
    }
    
    private void OnSwitchDialogClose() { 
      panelView.SetUserProfilePanelActive(true);
    }

    /// <summary>
    /// Choosing a building closes the whole profile panel; selectedId is only logged here.
    /// </summary>
    private void OnSelectResult(string selectedId) {
      Debug.Log($"[{TAG}::OnSelectResult] selectedId: {selectedId}");
      OnCloseBtnClick();
    }
    
    /// <summary>
    /// Only BeRightBack has an effect: it spawns the be-right-back menu and closes this panel. The
    /// drop-down has already saved the status before calling this.
    /// </summary>
    private void OnStatusChanged(UserStatus status) {
      if (status == UserStatus.BeRightBack) {
        Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.brbMenuPrefab);
        OnCloseBtnClick();
      }
    }
    
    private void OnUpdateUserName(UpdateUserNameEvent inEvent) {
      panelView.SetUserName(inEvent.userName);
    }

    private void OnAvatarCreateEvent(CreateAvatarEvent inEvent) {
      Debug.Log(string.Format("{0}::OnAvatarCreateEvent isLocal: {1}", TAG, inEvent.isLocal));
      // Avatar events for remote users are ignored.
      if (!inEvent.isLocal) {
        return;
      }

      // Only a rebuild started by GenerateAvatar clears the indicator; a local avatar created
      // while the flag is false changes nothing.
      if (this.isGeneratingAvatar) {
        this.isGeneratingAvatar = false;
        panelView.SetLoadingObjActive(false);
      }
    }

    private void OnLoadAvatarFailedEvent(LoadAvatarFailedEvent inEvent) {
      Debug.Log(string.Format("{0}::OnLoadAvatarFailedEvent isLocal: {1}", TAG, inEvent.isLocal));
      if (!inEvent.isLocal) {
        return;
      }

      // Failure takes the same path as success, so a failed rebuild does not leave the indicator
      // on.
      if (this.isGeneratingAvatar) {
        this.isGeneratingAvatar = false;
        panelView.SetLoadingObjActive(false);
      }
    }

    private void OnResponseUserOrgInfoData(ResponseUserOrgInfoDataEvent inEvent) {
      Debug.Log($"{TAG}::OnResponseUserOrgInfoData");
      // Unsubscribes on the first reply, so later replies are not applied to this panel.
      EventBus.StopListeningEvent<ResponseUserOrgInfoDataEvent>(OnResponseUserOrgInfoData);
      panelView.SetLoadingObjActive(false);
      UpdateOrgMeetingInfo(inEvent.orgBuildings, inEvent.locatedBuilding);
    }

    private void UpdateOrgMeetingInfo(OrgMeetingAndTypeModels orgBuildings, TalratixSpaceInfoBasic locatedBuilding) {
      // A null or empty meeting list is logged as an error; the switch-building button stays
      // hidden and the building label is unchanged.
      if (orgBuildings == null || orgBuildings.meetings.Length == 0) {
        Debug.LogError($"[{TAG}::UpdateOrgMeetingInfo] OrgMeeting is null or empty");
        return;
      }

      var talratixUserInfo = VRMeetingDataManager.instance.UsersData.Me.MyTalratixUserInfo;
      // The building name is shown only when a located building is given and the local user
      // belongs to at least one org.
      if (locatedBuilding != null && talratixUserInfo != null && talratixUserInfo.org != null && talratixUserInfo.org.Count > 0) {
        panelView.SetBuilding(locatedBuilding.name);
      }

      Debug.Log($"[{TAG}::UpdateOrgMeetingInfo] OrgMeeting length: {orgBuildings.meetings.Length}");
      panelView.SetSwitchBuildBtnActive(true);
    }
    /// <summary>
    /// Rebuilds the local user's avatar at its current pose. Position and rotation are read before
    /// DestroySelfAvatar because the old root is gone afterwards, so SelfAvatar must be non-null on
    /// entry.
    /// </summary>
    private void GenerateAvatar()
    {
      isGeneratingAvatar = true;
      var position = VRMeetingAvatarManager.instance.SelfAvatar.root.transform.position;
      var rotation = VRMeetingAvatarManager.instance.SelfAvatar.root.transform.rotation;
      VRMeetingAvatarManager.instance.DestroySelfAvatar();
      // The last argument is true when the dominant hand's controller uses 3DoF tracking: the
      // right controller is checked if it is dominant, otherwise the left one. Example: a dominant
      // right controller on 3DoF gives true whatever the left reports.
      VRMeetingAvatarManager.instance.CreateSelfAvatar(0, position, rotation, false, false,
        VRSystem.instance.RightControllerManager.isDominantHand ? VRSystem.instance.RightControllerManager.TrackingType() == ControllerTrackingType.Tracking3Dof : VRSystem.instance.LeftControllerManager.TrackingType() == ControllerTrackingType.Tracking3Dof);
    }

    /// <summary>
    /// Spawns the calibration menu and enables height adjustment for as long as the menu exists.
    /// Its end callback disables height adjustment and destroys the menu, then hands isSaveData to
    /// OnCalibrationEnd.
    /// </summary>
    private void GenerateCalibrationMenu(Action<bool> OnCalibrationEnd)
    {
      Debug.Log($"{TAG}::GenerateCalibrationMenu");
      heightAdjustController.enabled = true;
      var calibration = Instantiate(calibrationMenuPrefab, calibrationMenuSpawnTransform);
      calibrationController = calibration.GetComponent<CalibrationController>();
      calibrationController.OnCalibrationEndCallback = isSaveData =>
      {
        Debug.Log($"{TAG}::GenerateCalibrationMenu OnCalibrationEndCallback");
        heightAdjustController.enabled = false;
        // The field is cleared so that OnCloseBtnClick does not destroy the same menu again.
        if (calibrationController != null)
        {
          Destroy(calibrationController.gameObject);
          calibrationController = null;
        }

        OnCalibrationEnd(isSaveData);
      };
    }
  }
}
