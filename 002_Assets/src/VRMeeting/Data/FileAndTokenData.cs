using System;

namespace VRMeeting.Data
{
    /// <summary>
    /// A request naming a file of the room (its path, folder and the room's file-service token).
    /// </summary>
    [Serializable]
    public class FileAndTokenData
    {
        public string filepath;
        public string underFolder;
        public string token;
        public string viveportId;
    }
}
