using UnityEngine;
using VRMeeting.Altatro.DynamicSession;

namespace VRMeeting.Altatro.Calendar
{
    /// <summary>The dynamic session an agenda item shows.</summary>
    public class CalendarItemData : MonoBehaviour
    {
        public DynamicSessionData dynamicSessionData;
    }
}
