using UnityEngine;

namespace VRMeeting.Notification
{
    /// <summary>
    /// A common notification as shown: its icon.
    /// </summary>
    public class OmniCommonNotificationView : MonoBehaviour
    {
        public enum NotificationIcon
        {
            None,
            Notice,
            Warning,
            Email,
        }
    }
}
