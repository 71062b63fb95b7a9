using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// The buildings a user is a member of.
    /// </summary>
    [Serializable]
    public class TalratixUserBuildingInfos
    {
        public List<TalratixUserBuildingInfo> buildings = new List<TalratixUserBuildingInfo>();
    }
}
