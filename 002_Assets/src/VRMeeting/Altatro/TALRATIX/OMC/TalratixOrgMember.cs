using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// A member of an organisation: their roles and the buildings they belong to.
    /// </summary>
    [Serializable]
    public class TalratixOrgMember
    {
        public string acc_id;

        public List<string> roles = new List<string>();

        public List<TalratixBuildingInfoOwner> buildings = new List<TalratixBuildingInfoOwner>();
    }
}
