namespace VRMeeting.Events.TelemetryEvents
{
    /// <summary>A button of the dressing room (avatar and calibration) was pressed, by its label.</summary>
    public class TelemetryClickDressingRoomButtonEvent
    {
        public readonly string buttonName;

        public TelemetryClickDressingRoomButtonEvent(string buttonName)
        {
            this.buttonName = buttonName;
        }
    }
}
