using UnityEngine;

namespace VRMeeting
{
    /// <summary>The app's visual quality, as the user's settings keep it, and its anti-aliasing.</summary>
    public static class QualityUtils
    {
        private static readonly int[] AntiAliasing = { 0, 2, 4 };

        public static VisualQuality GetCurrentVisualQuality()
        {
            return NORVATECSettingsUtils.GetVisualQuality();
        }

        public static void SetVisualQuality(VisualQuality quality)
        {
            NORVATECSettingsUtils.SaveVisualQuality(quality);
            QualitySettings.antiAliasing = AntiAliasing[(int)quality];
        }
    }
}
