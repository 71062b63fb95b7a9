using System;

namespace VRMeeting.Data
{
    /// <summary>The organisation's rooms as the web service lists them.</summary>
    [Serializable]
    public class OrgMeetingAndTypeModels
    {
        public OrgMeetingAndTypeModel[] meetings;
    }
}
