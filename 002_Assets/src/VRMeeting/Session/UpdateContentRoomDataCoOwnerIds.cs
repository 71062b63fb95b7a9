using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// A change of one model record of the room: its state (JSON) and the users who may control it with its owner.
    /// </summary>
    [Serializable]
    public class UpdateContentRoomDataCoOwnerIds
    {
        public string roomId;
        public string token;
        public int id;
        public string[] coOwnerIds;
        public string data;
    }
}
