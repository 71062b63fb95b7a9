namespace VRMeeting.Menu
{
    /// <summary>A menu item was clicked (its click sound plays).</summary>
    public class ClickEvent
    {
    }
}
