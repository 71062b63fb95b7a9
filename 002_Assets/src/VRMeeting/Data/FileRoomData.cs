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

        public string roomId;

        public string token;

        public string customScene;

        public string creator;

        public bool isPersonalOffice;

        public int maxNumberCanJoin;

        /// <summary>A room of one: nothing in it is published or shared.</summary>
        public bool isPersonal;

        /// <summary>Windows published in the room stay (an office's): the permanent-room rules of the windows apply.</summary>
        public bool permanentPublicWindows;
    }
}
