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
    }
}
