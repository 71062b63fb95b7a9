using System;

namespace VRMeeting.Altatro.DynamicSession
{
    /// <summary>
    /// A dynamic session: its ID and creator, the room it runs in, its host and participant codes, its scene, its times
    /// (Unix seconds) and whether it was removed.
    /// </summary>
    [Serializable]
    public class DynamicSessionData
    {
        public long id;

        public string creatorAccountId;

        public string creatorName;

        public string dynamicRoomId;

        public string dynamicRoomToken;

        public string dynamicRoomHostCode;

        public string dynamicRoomPartCode;

        public string customScene;

        public long sessionStartTime;

        public long sessionEndTime;

        public bool removed;
    }
}
