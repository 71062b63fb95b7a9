using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// The members of an organisation.
    /// </summary>
    [Serializable]
    public class TalratixOrgMembers
    {
    }
}
