namespace VRMeeting
{
    /// <summary>The app's visual quality, as the user's settings keep it.</summary>
    public static class QualityUtils
    {
        public static VisualQuality GetCurrentVisualQuality()
        {
            return NORVATECSettingsUtils.GetVisualQuality();
        }
    }
}
