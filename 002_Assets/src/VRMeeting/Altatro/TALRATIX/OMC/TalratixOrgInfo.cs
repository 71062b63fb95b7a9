using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// An organisation as org/info returns it.
    /// </summary>
    [Serializable]
    public class TalratixOrgInfo
    {
        public TalratixOrgInfoBasic info;
    }
}
