namespace VRMeeting.CaptionAIUsage
{
    /// <summary>Meters the meeting transcription the local user started (enabled while it runs).</summary>
    public class CaptionMeetingAIUsageReporter : CaptionAIUsageReporter
    {
        protected override int UsageType => 1;
    }
}
