using System;

namespace VRMeeting.HostControl
{
    /// <summary>One member's locks as the web service keeps them.</summary>
    [Serializable]
    public class HostControlIndividualUserData : HostControlStatusData
    {
        public string userId;
    }
}
