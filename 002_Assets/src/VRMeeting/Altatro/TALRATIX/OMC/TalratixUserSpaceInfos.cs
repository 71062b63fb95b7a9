using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// The spaces a user is a member of.
    /// </summary>
    [Serializable]
    public class TalratixUserSpaceInfos
    {
    }
}
