namespace VRMeeting.Events.NotificationEvents
{
    /// <summary>The notification that a user joined is shown.</summary>
    public class UserJoinNotificationShownEvent
    {
    }
}
