namespace VRMeeting.CaptionAIUsage
{
    /// <summary>Meters the captions' speech-to-text (enabled while it plays) while the local user has the captions open.</summary>
    public class CaptionTranslationAIUsageReporter : CaptionAIUsageReporter
    {
        protected override int UsageType => 0;

        protected override bool IsInUse => CaptionManager.instance.IsCaptionUiOpened();

        public void OnSelfCaptionStartedChanged()
        {
            if (IsInUse)
            {
                StartCounting();
            }
            else
            {
                Report();
            }
        }
    }
}
