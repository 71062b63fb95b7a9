using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// A request for the room's content records.
    /// </summary>
    [Serializable]
    public class RetrieveContentRoomData
    {
        public string roomId;
        public string token;
    }
}
