using System;

namespace VRMeeting.Data
{
    /// <summary>A request for the room's tables.</summary>
    [Serializable]
    public class GetMeetingTablesInputModel
    {
        public string token;
    }
}
