using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// A building as building/info returns it.
    /// </summary>
    [Serializable]
    public class TalratixBuildingInfo
    {
        public TalratixBuildingInfoOwner building_info;
    }
}
