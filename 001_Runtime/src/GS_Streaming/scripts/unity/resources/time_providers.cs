/*
 * Exposes Unity's frame counter and its scaled and unscaled time since startup, as doubles,
 * through small provider classes. Each class reads the Time API on every access.
 */
using UnityEngine;

namespace Valsafen
{
    public class UnityFrameProvider : IFrameProvider
    {
        public int FrameCount => Time.frameCount;
    }
}

namespace Timing
{
    internal class TimeAsDoubleSource : ModelLoading.DoubleTimeSource
    {
        [System.Runtime.CompilerServices.SpecialName]
        public double TimeAsDouble()
        {
            return Time.timeAsDouble;
        }
    }

    internal class UnscaledTimeAsDoubleSource : ModelLoading.DoubleTimeSource
    {
        [System.Runtime.CompilerServices.SpecialName]
        public double UnscaledTimeAsDouble()
        {
            return Time.unscaledTimeAsDouble;
        }
    }
}
