/*
 * Converts times to Unix timestamps in whole seconds, measured in UTC.
 */
using System;

namespace VRMeeting.TimeUtils
{
    /// <summary>
    /// Unix time stamps (seconds) for the app's records.
    /// </summary>
    public static class TimeUtility
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long GetCurTimeStamp()
        {
            return DateTimeToTimestamp(DateTime.UtcNow);
        }

        public static long DateTimeToTimestamp(DateTime dateTime)
        {
            // The cast truncates toward zero, so 59.9 seconds past the epoch gives 59; Unspecified
            // kinds count as local time.
            return (long)(dateTime.ToUniversalTime() - UnixEpoch).TotalSeconds;
        }
    }
}
