using System;

namespace VRMeeting.Data
{
    /// <summary>The meetings of an organisation, as the web service answers them.</summary>
    [Serializable]
    public class OrgMeetingAndTypeModels
    {
        public OrgMeetingAndTypeModel[] meetings;
    }
}
