using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// An AI feature of an organisation: its switch and the time it was used (ms) in the asked period.
    /// </summary>
    [Serializable]
    public class QueryAIUsageResponse
    {
        public int type;

        public int @switch;

        public long usage;
    }
}
