using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The tablet's PPT viewer as far as the tablet calls it (the viewer comes with the Genie sharing issue).
    /// </summary>
    public class GeniePptMenuController : SubMenuController, ISharingMenu
    {
        protected override void SetMenuView(MenuView view)
        {
        }

        protected override void CreateMenuModel()
        {
        }

        public void OpenPptFile(string filename, string underFolder)
        {
            Debug.Log("[GeniePptMenuController][OpenPptFile] " + underFolder + filename);
        }

        public void ReplaceSharing()
        {
        }
    }
}
