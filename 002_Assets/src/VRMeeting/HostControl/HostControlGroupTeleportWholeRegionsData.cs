using System;

namespace VRMeeting.HostControl
{
    /// <summary>The regions of the room that a host can assemble the members in.</summary>
    [Serializable]
    public class HostControlGroupTeleportWholeRegionsData
    {
    }
}
