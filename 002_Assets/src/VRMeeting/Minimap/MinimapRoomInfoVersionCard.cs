namespace VRMeeting.Minimap
{
    /// <summary>One version of a room on the minimap's room information panel: a grid item of that room's version.</summary>
    public class MinimapRoomInfoVersionCard : MinimapGridItem
    {
    }
}
