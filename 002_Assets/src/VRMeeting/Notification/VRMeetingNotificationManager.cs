using CommonComponent;
using SmartLocalization;
using UnityEngine;

namespace VRMeeting.Notification
{
    /// <summary>Shows the app's standing notifications as common notifications.</summary>
    public class VRMeetingNotificationManager : MonoBehaviour
    {
        public static VRMeetingNotificationManager instance;

        private void Awake()
        {
            instance = this;
        }

        /// <summary>The user may not enter the space.</summary>
        public void ShowAccessInvalidNotification()
        {
            EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.Warning,
                LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_DisabledMask_PermissionRequired")));
        }
    }
}
