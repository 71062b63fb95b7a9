using System;

namespace VRMeeting.Notification
{
    /// <summary>Show a common notification: its icon and message, whether it stays until closed, and an optional action button.</summary>
    public class CreateOmniCommonNotificationEvent
    {
        public readonly OmniCommonNotificationView.NotificationIcon icon;
        public readonly string message;
        public readonly bool isStaying;
        public readonly Action onButtonClicked;
        public readonly string buttonText;

        public CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon icon, string message, bool isStaying = false,
            Action onButtonClicked = null, string buttonText = null)
        {
            this.icon = icon;
            this.message = message;
            this.isStaying = isStaying;
            this.onButtonClicked = onButtonClicked;
            this.buttonText = buttonText;
        }
    }
}
