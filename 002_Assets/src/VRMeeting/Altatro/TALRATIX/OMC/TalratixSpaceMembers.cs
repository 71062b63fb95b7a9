using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// The members of a space.
    /// </summary>
    [Serializable]
    public class TalratixSpaceMembers
    {
        public List<TalratixUserInfoBasic> space_members = new List<TalratixUserInfoBasic>();
    }
}
