using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// One model record of the room's content: its id and its state (JSON); with the room and its token, the record to remove.
    /// </summary>
    [Serializable]
    public class UpdateOrRemoveContentRoomModelInput
    {
        public string roomId;
        public string token;
        public int id;
        public string data;
    }
}
