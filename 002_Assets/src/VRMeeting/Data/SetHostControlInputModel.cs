using System;

namespace VRMeeting.Data
{
    /// <summary>A host's request to set (or clear) the room's host-control status: the host code, and the status as JSON.</summary>
    [Serializable]
    public class SetHostControlInputModel
    {
        public string hostCode;
        public string token;
        public string version;
        public string data;
    }
}
