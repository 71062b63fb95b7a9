/*
 * Status drop-down on the profile panel: shows the local user's status as an icon, a localized
 * label and highlighted items, and lets the user pick a new one. Enabling reads the current status
 * from the data manager, refreshes everything and starts closed. A picked item saves the status
 * and reports it through StatusChangedCallback, while the icon and label follow
 * LocalUserStatusChangedEvent. A language setting change re-localizes the label and every item.
 */
#region

using System;
using CommonComponent;
using SmartLocalization;
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.Events.NORVATEC;
using VRMeeting.Users;

#endregion

namespace VRMeeting.UsersProfile {
  public class UserStatusDropDownController : MonoBehaviour {
    [SerializeField] private UserStatusDropDownView view;
    /// <summary>
    /// In Start, each item's click is routed to OnStatusBtnClick; the item whose UserStatus matches
    /// the current status is shown pressed.
    /// </summary>
    [SerializeField] private UserStatusItemController[] statusItemArray;

    private UserStatus userStatus;
    private bool isDropDownOpen;
    private Action<UserStatus> onStatusChangedCallback;

    public Action<UserStatus> StatusChangedCallback {
      get => onStatusChangedCallback;
      set => onStatusChangedCallback = value;
    }

    private void OnEnable() {
      EventBus.StartListeningEvent<NORVATECSettingsChangedEvent>(OnNORVATECSettingsChanged);
      EventBus.StartListeningEvent<LocalUserStatusChangedEvent>(OnUserStatusChanged);
      userStatus = VRMeetingDataManager.instance.UsersData.Me.Status;
      UpdateStatusIcon();
      UpdateStatusTextColor(userStatus);
      UpdateAllTexts();
      Close();
    }

    private void OnDisable() {
      EventBus.StopListeningEvent<NORVATECSettingsChangedEvent>(OnNORVATECSettingsChanged);
      EventBus.StopListeningEvent<LocalUserStatusChangedEvent>(OnUserStatusChanged);
    }

    private void Start() {
      foreach (var item in statusItemArray) {
        item.OnBtnClickAction = OnStatusBtnClick;
      }
    }

    public bool IsOpened() {
      return isDropDownOpen;
    }

    /// <summary>
    /// Closing works by toggling, so it acts only while the list is open and can be called at any
    /// time.
    /// </summary>
    public void Close() {
      if (isDropDownOpen) {
        OnDropDownClick();
      }
    }

    /// <summary>
    /// Toggles the open state and mirrors it to the view. While open, the input button is held
    /// pressed, the list and up arrow show, and the down arrow and user id root hide; closing
    /// reverses each of these.
    /// </summary>
    public void OnDropDownClick() {
      isDropDownOpen = !isDropDownOpen;
      view.SetInputBtnForcePressed(isDropDownOpen);
      view.SetDropDownObjActive(isDropDownOpen);
      view.SetDropDownUpBtnActive(isDropDownOpen);
      view.SetDropDownDownBtnActive(!isDropDownOpen);
      view.SetUserIdRootActive(!isDropDownOpen);
    }

    /// <summary>
    /// Highlights the chosen item immediately; userStatus, the icon and the label change only when
    /// OnUserStatusChanged runs.
    /// </summary>
    private void OnStatusBtnClick(UserStatus status) {
      Close();
      VRMeetingDataManager.instance.UsersData.SetMyStatus(status);
      UpdateStatusTextColor(status);
      onStatusChangedCallback?.Invoke(status);
    }

    private void OnNORVATECSettingsChanged(NORVATECSettingsChangedEvent theEvent) {
      // Other settings changes are ignored.
      if (theEvent.settingItemId != SettingsItemId.Language) return;
      UpdateAllTexts();
    }
    
    private void OnUserStatusChanged(LocalUserStatusChangedEvent theEvent) {
      userStatus = theEvent.status;
      UpdateText();
      UpdateStatusIcon();
      UpdateStatusTextColor(userStatus);
      Close();
    }

    private void UpdateAllTexts() {
      UpdateText();
      foreach (var item in statusItemArray) {
        item.UpdateText();
      }
    }
    
    private void UpdateText() {
      var key = UserStatusLocalizationHelper.GetStatusString(userStatus);
      var text = LanguageManager.Instance.GetTextValue(key);
      // A missing translation logs an error and leaves the previous label text in place.
      if (text == null) {
        Debug.LogError("SmartLocalization text not found! key:" + key);
        return;
      }

      view.SetSelectedStatus(text);
    }

    /// <summary>
    /// At most one icon is shown; a status outside these five shows none.
    /// </summary>
    private void UpdateStatusIcon() {
      view.SetStatusOnlineIconActive(userStatus == UserStatus.Online);
      view.SetStatusBusyIconActive(userStatus == UserStatus.Busy);
      view.SetStatusAwayIconActive(userStatus == UserStatus.BeRightBack);
      view.SetStatusDoNotDisturbIconActive(userStatus == UserStatus.DoNotDisturb);
      view.SetStatusOfflineIconActive(userStatus == UserStatus.Offline);
    }

    private void UpdateStatusTextColor(UserStatus status) {
      foreach (var item in statusItemArray) {
        item.SetButtonPressed(item.UserStatus == status);
      }
    }
  }
}
