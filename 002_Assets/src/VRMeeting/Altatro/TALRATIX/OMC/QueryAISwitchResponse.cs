using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// Whether an AI feature (0 caption, 1 meeting) is switched on (1) for an organisation.
    /// </summary>
    [Serializable]
    public class QueryAISwitchResponse
    {

        public int @switch;
    }
}
