using UnityEngine;

namespace VRMeeting
{
    /// <summary>The visual quality the viewer runs at: its anti-aliasing.</summary>
    public static class QualityUtils
    {
        private static readonly int[] AntiAliasing = { 0, 2, 4 };

        public static void SetVisualQuality(VisualQuality quality)
        {
            QualitySettings.antiAliasing = AntiAliasing[(int)quality];
        }
    }
}
