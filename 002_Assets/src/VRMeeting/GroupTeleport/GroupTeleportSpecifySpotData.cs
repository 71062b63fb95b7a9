using System;

namespace VRMeeting.GroupTeleport
{
    /// <summary>The spot in a region that a group teleport brings the members to.</summary>
    [Serializable]
    public class GroupTeleportSpecifySpotData
    {
    }
}
