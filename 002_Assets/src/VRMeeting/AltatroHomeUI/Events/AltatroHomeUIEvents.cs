namespace VRMeeting.AltatroHomeUI.Events
{
    /// <summary>Close the sessions agenda.</summary>
    public class HideAgendaEvent
    {
    }

    /// <summary>Read the calendar's sessions again.</summary>
    public class RefreshCalendarEvent
    {
    }
}
