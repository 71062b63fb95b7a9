using System;

namespace VRMeeting
{
    /// <summary>How long the captions wait before each retry of a failed init: 1 s, then twice as long each time, at most a minute.</summary>
    public class CaptionRetryTimer
    {
        private const int MaxWaitSeconds = 60;

        private uint retryTimes;

        /// <summary>Counts a retry and returns the count.</summary>
        public uint GetRetryTimes()
        {
            return ++retryTimes;
        }

        public int GetRetryWaitTime()
        {
            return (int)Math.Min(MaxWaitSeconds, Math.Pow(2, Math.Max(0, (int)retryTimes - 1)));
        }

        public void ResetRetryTimes()
        {
            retryTimes = 0;
        }
    }
}
