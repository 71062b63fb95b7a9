using VRMeeting.Teleport;

namespace VRMeeting.Table
{
    /// <summary>A seat of a table that the user teleports onto to sit down.</summary>
    public class TeleportableSeat : TeleportableObject
    {
        public int SeatIndex { get; set; }
    }
}
