using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The tablet's movie viewer as far as the tablet calls it (the viewer comes with the Genie sharing issue).
    /// </summary>
    public class GenieMovieMenuController : SubMenuController, ISharingMenu
    {
        protected override void SetMenuView(MenuView view)
        {
        }

        protected override void CreateMenuModel()
        {
        }

        public void OpenThumbnail(string inFilename, string inUnderFolder)
        {
            Debug.Log("[GenieMovieMenuController][OpenThumbnail] " + inUnderFolder + inFilename);
        }

        public void ReplaceSharing()
        {
        }
    }
}
