namespace VRMeeting.Events.TeleportEvents
{
    /// <summary>The user starts teleporting.</summary>
    public class StartTeleportingEvent
    {
    }
}
