using System;

namespace VRMeeting.Telemetry
{
    /// <summary>A telemetry event as sent: its sender, name and properties (JSON).</summary>
    [Serializable]
    public class TelemetryEventData
    {
        public string source;
        public string name;
        public string properties;
    }
}
