namespace VRMeeting.Altatro.Dashboard
{
    /// <summary>Close the dashboard.</summary>
    public class HideDashboardEvent
    {
    }

    /// <summary>Bring the dashboard back once a panel that covered it closes.</summary>
    public class ReboundDashboardEvent
    {
    }
}
