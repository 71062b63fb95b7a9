using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// An organisation.
    /// </summary>
    [Serializable]
    public class TalratixOrgInfo
    {
        public string org_id;

        public string name;
    }
}
