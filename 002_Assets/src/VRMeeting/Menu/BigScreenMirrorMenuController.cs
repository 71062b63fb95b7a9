namespace VRMeeting.Menu
{
    /// <summary>
    /// The tablet's mirror of the big screen's shared content (what it shows comes with the issue of that content).
    /// </summary>
    public class BigScreenMirrorMenuController : MenuController
    {
        protected override void SetMenuView(MenuView view)
        {
        }

        protected override void CreateMenuModel()
        {
        }
    }
}
