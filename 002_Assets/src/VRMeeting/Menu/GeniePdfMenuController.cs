using UnityEngine;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The tablet's PDF viewer as far as the tablet calls it (the viewer comes with the Genie sharing issue).
    /// </summary>
    public class GeniePdfMenuController : SubMenuController, ISharingMenu
    {
        protected override void SetMenuView(MenuView view)
        {
        }

        protected override void CreateMenuModel()
        {
        }

        public void OpenPdfFile(string filename, string underFolder, FileOpUiEvents.FileBlobInfoData inBlobData)
        {
            Debug.Log("[GeniePdfMenuController][OpenPdfFile] " + underFolder + filename);
        }

        public void ReplaceSharing()
        {
        }
    }
}
