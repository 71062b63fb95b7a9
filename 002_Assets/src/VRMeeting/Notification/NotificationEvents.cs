namespace VRMeeting.Notification
{
    /// <summary>Show a common notification: its icon and message, whether it stays until closed.</summary>
    public class CreateOmniCommonNotificationEvent
    {
        public readonly OmniCommonNotificationView.NotificationIcon icon;
        public readonly string message;
        public readonly bool isStaying;

        public CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon icon, string message, bool isStaying = false)
        {
            this.icon = icon;
            this.message = message;
            this.isStaying = isStaying;
        }
    }
}
