using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// A record added to the room's content (the content's state as JSON).
    /// </summary>
    [Serializable]
    public class UpdateContentRoomData
    {
        public string roomId;
        public string token;
        public string data;
    }
}
