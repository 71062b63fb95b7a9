using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// An organisation the user belongs to, with the user's roles in it (the fields its readers use).
    /// </summary>
    [Serializable]
    public class TalratixOrgInfoBasic
    {
        public string org_id;

        public string name;

        /// <summary>The organisation's picture (a URL), when it was asked for.</summary>
        public string image;

        public List<string> roles = new List<string>();
    }
}
