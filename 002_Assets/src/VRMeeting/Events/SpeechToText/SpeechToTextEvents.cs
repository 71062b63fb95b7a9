namespace VRMeeting.Events.SpeechToText
{
    /// <summary>Text recognized from the local user's speech.</summary>
    public class LocalSpeechToTextCaptureEvent
    {
        public readonly string text;

        public LocalSpeechToTextCaptureEvent(string text)
        {
            this.text = text;
        }
    }
}
