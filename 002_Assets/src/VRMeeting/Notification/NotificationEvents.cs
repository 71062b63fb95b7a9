namespace VRMeeting.Notification
{
    /// <summary>Show a common notification: its icon and message.</summary>
    public class CreateOmniCommonNotificationEvent
    {
        public readonly OmniCommonNotificationView.NotificationIcon icon;
        public readonly string message;

        public CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon icon, string message)
        {
            this.icon = icon;
            this.message = message;
        }
    }
}
