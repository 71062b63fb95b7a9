using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// Users found by account id.
    /// </summary>
    [Serializable]
    public class TalratixUserInfos
    {
        public List<TalratixUserInfo> members = new List<TalratixUserInfo>();
    }
}
