using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// One model record of the room's content: its id and its state (JSON).
    /// </summary>
    [Serializable]
    public class UpdateOrRemoveContentRoomModelInput
    {
        public int id;
        public string data;
    }
}
