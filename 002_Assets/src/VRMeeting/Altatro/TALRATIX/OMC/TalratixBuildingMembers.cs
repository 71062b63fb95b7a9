using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// The members of a building.
    /// </summary>
    [Serializable]
    public class TalratixBuildingMembers
    {
        public List<TalratixUserInfoBasic> building_members = new List<TalratixUserInfoBasic>();
    }
}
