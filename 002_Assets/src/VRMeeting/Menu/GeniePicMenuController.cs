using UnityEngine;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The tablet's picture viewer as far as the tablet calls it (the viewer comes with the Genie sharing issue).
    /// </summary>
    public class GeniePicMenuController : SubMenuController, ISharingMenu
    {
        protected override void SetMenuView(MenuView view)
        {
        }

        protected override void CreateMenuModel()
        {
        }

        public void OpenPicFile(string inFilename, string inUnderFolder, FileOpUiEvents.FileBlobInfoData inBlobInfoData)
        {
            Debug.Log("[GeniePicMenuController][OpenPicFile] " + inUnderFolder + inFilename);
        }

        public void ReplaceSharing()
        {
        }
    }
}
