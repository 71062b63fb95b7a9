/*
 * Holds one UserStatus set in the Inspector. UpdateText looks up that status's key through
 * UserStatusLocalizationHelper and takes the current language's text from LanguageManager. A click
 * hands the status to OnBtnClickAction.
 */
using System;
using SmartLocalization;
using TMPro;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Users;

namespace VRMeeting.UsersProfile
{
    /// <summary>One status of the status drop-down: its name in the app's language, shown pressed when it is the user's.</summary>
    public class UserStatusItemController : MonoBehaviour
    {
        [SerializeField] private UserStatus userStatus;
        [SerializeField] private TextMeshProUGUI statusText;
        [SerializeField] private InteractButton button;

        private Action<UserStatus> onBtnClickAction;

        public Action<UserStatus> OnBtnClickAction
        {
            get { return onBtnClickAction; }
            set { onBtnClickAction = value; }
        }

        public UserStatus UserStatus
        {
            get { return userStatus; }
        }

        public void UpdateText()
        {
            // The text is read only when this is called, so after a language change it must be
            // called again.
            statusText.text = LanguageManager.Instance.GetTextValue(UserStatusLocalizationHelper.GetStatusString(userStatus));
        }

        public void SetButtonPressed(bool isPressed)
        {
            button.ForceBtnStateToPressed(isPressed);
        }

        public void OnBtnClick()
        {
            // With no action assigned, a click does nothing.
            onBtnClickAction?.Invoke(userStatus);
        }
    }
}
