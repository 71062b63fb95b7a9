namespace VRMeeting.Menu
{
    /// <summary>
    /// The view of a Genie button: the localization key of the hint it shows.
    /// </summary>
    public class GenieButtonMenuView : MenuView
    {
        public string HintKey { get; set; }
    }
}
