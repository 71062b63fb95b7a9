namespace VRMeeting.Events.TelemetryEvents
{
    /// <summary>How the user gave the room to enter.</summary>
    public class TelemetryInputRoomInfoMethodEvent
    {
        public enum InputRoomInfoMethod
        {
            Unknown
        }
    }
}
