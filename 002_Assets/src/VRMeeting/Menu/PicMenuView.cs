namespace VRMeeting.Menu
{
    /// <summary>
    /// The view of the picture viewer: a picture on the display screen.
    /// </summary>
    public class PicMenuView : DisplayScreenMenuView
    {
    }
}
