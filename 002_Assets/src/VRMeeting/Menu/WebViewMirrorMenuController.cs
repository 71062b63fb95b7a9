namespace VRMeeting.Menu
{
    /// <summary>
    /// The tablet's mirror of the web view's page (what it shows comes with the issue of that content).
    /// </summary>
    public class WebViewMirrorMenuController : MenuController
    {
        protected override void SetMenuView(MenuView view)
        {
        }

        protected override void CreateMenuModel()
        {
        }
    }
}
