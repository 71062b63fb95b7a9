using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// A building a user is a member of.
    /// </summary>
    [Serializable]
    public class TalratixUserBuildingInfo
    {
        public string building_id;

    }
}
