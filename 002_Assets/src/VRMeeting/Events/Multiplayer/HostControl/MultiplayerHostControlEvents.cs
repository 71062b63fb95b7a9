namespace VRMeeting.Events.Multiplayer.HostControl
{
    /// <summary>A host of the room made this member a co-host, handing on the room's host code.</summary>
    public class VRMeetingMultiplayerHostControlBeAssignedCoHostEvent
    {
        public readonly string userId;
        public readonly string hostCode;

        public VRMeetingMultiplayerHostControlBeAssignedCoHostEvent(string userId, string hostCode)
        {
            this.userId = userId;
            this.hostCode = hostCode;
        }
    }

    /// <summary>A host of the room took this member's co-host role away.</summary>
    public class VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent
    {
        public readonly string userId;

        public VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent(string userId)
        {
            this.userId = userId;
        }
    }
}
