namespace VRMeeting.Altatro.Dashboard
{
    /// <summary>Close the dashboard.</summary>
    public class HideDashboardEvent
    {
    }
}
