namespace VRMeeting.Events.TeleportEvents
{
    /// <summary>The user started to teleport (or only to turn, isRotation).</summary>
    public class StartTeleportingEvent
    {
        public readonly bool isRotation;

        public StartTeleportingEvent(bool isRotation)
        {
            this.isRotation = isRotation;
        }
    }
}
