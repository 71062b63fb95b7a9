using System;

namespace VRMeeting.Data
{
    /// <summary>
    /// The meeting room's record (its fields come with the files that read them).
    /// </summary>
    [Serializable]
    public class MeetingRoomData
    {
        public bool IsHost { get; set; }

        /// <summary>The room's host code the user holds as a host (sent with each host-control request).</summary>
        public string AuthenticationCode { get; set; }
    }
}
