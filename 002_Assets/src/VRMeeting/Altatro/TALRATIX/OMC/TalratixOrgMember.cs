using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// A member of an organisation: the buildings they belong to.
    /// </summary>
    [Serializable]
    public class TalratixOrgMember
    {


        public List<TalratixBuildingInfoOwner> buildings = new List<TalratixBuildingInfoOwner>();
    }
}
