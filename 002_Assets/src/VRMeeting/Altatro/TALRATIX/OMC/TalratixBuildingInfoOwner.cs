using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// A building of an organisation, as its member or owner sees it.
    /// </summary>
    [Serializable]
    public class TalratixBuildingInfoOwner
    {
        public string building_id;


        public List<TalratixOwnerInfoBasic> ownerList;
    }
}
