using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// A user as the OMC admin console returns it (the fields its readers use).
    /// </summary>
    [Serializable]
    public class TalratixUserInfo : TalratixUserInfoBasic
    {
        public string job_title;

        public List<TalratixOrgInfoBasic> org = new List<TalratixOrgInfoBasic>();
    }
}
