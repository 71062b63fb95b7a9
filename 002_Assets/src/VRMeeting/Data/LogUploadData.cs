using System;

namespace VRMeeting.Data
{
    /// <summary>A log the app uploads for support: whose, from which room, and its text.</summary>
    [Serializable]
    public class LogUploadData
    {
        public string userId;

        public string roomId;

        public string log;
    }
}
