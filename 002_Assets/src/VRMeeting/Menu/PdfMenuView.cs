namespace VRMeeting.Menu
{
    /// <summary>
    /// The view of the PDF viewer: a page on the display screen.
    /// </summary>
    public class PdfMenuView : DisplayScreenMenuView
    {
    }
}
