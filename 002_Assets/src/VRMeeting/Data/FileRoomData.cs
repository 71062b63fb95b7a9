using System;

namespace VRMeeting.Data
{
    /// <summary>
    /// The room's file-service record (its fields come with the files that read them).
    /// </summary>
    [Serializable]
    public class FileRoomData
    {
        /// <summary>The room is a container space (a building), not a space of one.</summary>
        public bool isContainer;

        /// <summary>The room is the user's personal office.</summary>
        public bool isPersonalOffice;

        public string roomId;

        public string token;

        public string customScene;
    }
}
