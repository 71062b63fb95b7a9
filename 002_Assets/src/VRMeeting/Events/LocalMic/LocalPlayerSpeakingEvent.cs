namespace VRMeeting.Events.LocalMic
{
    /// <summary>The voice chat's voice detection: the local player started speaking, or stopped.</summary>
    public class LocalPlayerSpeakingEvent
    {
        /// <summary>
        /// True once speech is detected, false once it stops.
        /// </summary>
        public readonly bool isSpeaking;

        public LocalPlayerSpeakingEvent(bool isSpeaking)
        {
            this.isSpeaking = isSpeaking;
        }
    }
}
