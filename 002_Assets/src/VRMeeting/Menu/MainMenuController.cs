using UnityEngine;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The Genie tablet's main menu: stands for the first commit's class (GenieRootPanelController.cs, the Genie tablet
    /// issue) until that file is in the build, with only what the note layout calls.
    /// </summary>
    public class MainMenuController : MenuController
    {
        protected override void SetMenuView(MenuView view)
        {
        }

        protected override void CreateMenuModel()
        {
        }

        public void AssignSubMenuInfo(GameObject obj, GeneiButtonPressEvent theEvent)
        {
        }
    }
}
