using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// A space as space/info returns it.
    /// </summary>
    [Serializable]
    public class TalratixSpaceInfo
    {
        public TalratixSpaceInfoBasic space;
    }
}
