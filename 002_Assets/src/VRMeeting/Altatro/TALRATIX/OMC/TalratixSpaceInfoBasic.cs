using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// A space: its id, name and type.
    /// </summary>
    [Serializable]
    public class TalratixSpaceInfoBasic
    {
        public string space_id;

        public string name;

        public string type;

        public List<TalratixOwnerInfoBasic> ownerList;
    }
}
