using System;

namespace VRMeeting.Altatro.DynamicSession
{
    /// <summary>The dynamic sessions the web service answers with.</summary>
    [Serializable]
    public class DynamicSessionDataArray
    {
        public DynamicSessionData[] sessions;
    }
}
