using System;

namespace VRMeeting.Data
{
    /// <summary>
    /// The room's file-service record (its fields come with the files that read them).
    /// </summary>
    [Serializable]
    public class FileRoomData
    {
        public string roomId;

        public string token;

        public string creator;

        public bool isPersonalOffice;

        public int maxNumberCanJoin;

        public string customScene;
    }
}
