using System;

namespace VRMeeting.Altatro.DynamicSession
{
    /// <summary>A room token and a period (Unix seconds) to list the room's dynamic sessions in.</summary>
    [Serializable]
    public class RetrieveDynamicSessionTimePreiodInputModel
    {
        public long startTimestamp;

        public long endTimestamp;

        public string token;
    }
}
