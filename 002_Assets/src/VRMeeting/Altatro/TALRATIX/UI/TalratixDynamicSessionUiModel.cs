using System;
using VRMeeting.Data;

namespace VRMeeting.Altatro.TALRATIX.UI
{
    /// <summary>What the create-session panel opens with: the space, its dates and times, the session's options.</summary>
    public class TalratixDynamicSessionUiModel
    {
        public OrgMeetingAndTypeModel SelectedOrgMeetingData;

        public bool isMultiVersion;

        public DateTime MultiDaySelectedDate;

        public DateTime MultiDaySelectedEndDate;

        public DateTime MultiDaySelectedStartTime;

        public DateTime MultiDaySelectedEndTime;

        public string description;

        public int ReminderTime;

        public bool NeedShowSessionCode;

        public bool AllowGuestToContainer;

        public bool isFromSpaceAgenda;
    }
}
