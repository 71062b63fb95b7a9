using System;

namespace VRMeeting.Data
{
    /// <summary>A request to check a host code against the room's.</summary>
    [Serializable]
    public class CheckHostCodeModel
    {
        public string token;
        public string version;
        public string hostCode;
    }
}
