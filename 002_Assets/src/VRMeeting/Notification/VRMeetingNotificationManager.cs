/*
 * Turns each common-notification event into a view instance under this object. Other code can also
 * raise the permission warning as such an event. The static instance points at the last manager to
 * wake.
 */
using CommonComponent;
using SmartLocalization;
using UnityEngine;

namespace VRMeeting.Notification
{
    /// <summary>Shows the app's standing notifications as common notifications, and each common notification raised as its view under the manager.</summary>
    public class VRMeetingNotificationManager : MonoBehaviour
    {
        public static VRMeetingNotificationManager instance;

        [SerializeField] private OmniCommonNotificationView notificationPrefab;

        private void Awake()
        {
            instance = this;
        }

        private void OnEnable()
        {
            // It listens only while enabled, so a disabled manager shows no notification raised
            // through the bus.
            EventBus.StartListeningEvent<CreateOmniCommonNotificationEvent>(OnCreateOmniCommonNotification);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<CreateOmniCommonNotificationEvent>(OnCreateOmniCommonNotification);
        }

        private void OnCreateOmniCommonNotification(CreateOmniCommonNotificationEvent theEvent)
        {
            Debug.Log("[VRMeetingNotificationManager][OnCreateOmniCommonNotification] " + theEvent.icon + ": " + theEvent.message);
            // Each event gets its own instance, so several notifications can be shown at once, and
            // each view handles its own removal.
            Instantiate(notificationPrefab, transform).Show(theEvent);
        }

        /// <summary>The user may not enter the space.</summary>
        public void ShowAccessInvalidNotification()
        {
            EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.Warning,
                LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_DisabledMask_PermissionRequired")));
        }
    }
}
