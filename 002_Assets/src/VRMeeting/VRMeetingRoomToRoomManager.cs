using CommonComponent;

namespace VRMeeting
{
    /// <summary>Going from one room straight into another (through a portal or door), rather than through the lobby.</summary>
    public class VRMeetingRoomToRoomManager : ManagerComponent<VRMeetingRoomToRoomManager>
    {
        public bool IsRoomToRoom { get; set; }
    }
}
