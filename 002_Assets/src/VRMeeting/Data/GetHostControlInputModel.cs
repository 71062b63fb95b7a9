using System;

namespace VRMeeting.Data
{
    /// <summary>A request for the room's host-control status.</summary>
    [Serializable]
    public class GetHostControlInputModel
    {
        public string token;
        public string version;
    }
}
