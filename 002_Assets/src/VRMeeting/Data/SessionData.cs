namespace VRMeeting.Data
{
    /// <summary>
    /// The rooms the user is in now: the file room (shared content) and the meeting room.
    /// </summary>
    public class SessionData
    {
        public FileRoomData CurrentFileRoomData { get; set; }

        public MeetingRoomData CurrentMeetingRoomData { get; set; }
    }
}
