using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// A member of an organisation, building or space, with their roles in it.
    /// </summary>
    [Serializable]
    public class TalratixUserInfoBasic
    {
        public string acc_id;

        public string name;

        public string email;

        public string headIconDataUrl;

        public List<string> roles = new List<string>();
    }
}
