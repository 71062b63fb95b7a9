/*
 * Declares two data-free events marking local mic mute and unmute for telemetry.
 */
namespace VRMeeting.Events.LocalMic
{
    public class TelemetryLocalMicMuteEvent
    {
        public TelemetryLocalMicMuteEvent() {}
    }

    public class TelemetryLocalMicUnmuteEvent
    {
        public TelemetryLocalMicUnmuteEvent() { }
    }
}
