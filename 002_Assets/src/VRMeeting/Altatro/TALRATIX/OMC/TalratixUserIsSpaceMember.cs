using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// Whether a user is a member of a space or building.
    /// </summary>
    [Serializable]
    public class TalratixUserIsSpaceMember
    {
        public bool is_member;
    }
}
