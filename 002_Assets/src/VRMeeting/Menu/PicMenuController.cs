using UnityEngine;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Base of the picture viewer: downloads the picture from where it is kept and shows it on the display screen.
    /// Its start-up is all in Awake, so a viewer's own Start needs nothing from it.
    /// </summary>
    public abstract class PicMenuController : SubMenuController
    {
        protected PicMenuModel picMenuModel;
        protected PicMenuView displayScreenMenuView;

        protected override void SetMenuView(MenuView view)
        {
            displayScreenMenuView = view as PicMenuView;
        }

        protected override void CreateMenuModel()
        {
            picMenuModel = new PicMenuModel();
        }

        protected void ShowPic(string filename, string underFolder, FileOpUiEvents.FileBlobInfoData blobInfoData, string presenterId)
        {
            picMenuModel.Filename = filename;
            picMenuModel.UnderFolder = underFolder;
            picMenuModel.BlobInfoData = blobInfoData;
            picMenuModel.PresenterId = presenterId;
            Debug.Log("[PicMenuController][ShowPic] " + underFolder + filename + " from " + blobInfoData.cdnServiceURL);
            new VrMeetingWebServiceHelper().DownloadFromUrl(blobInfoData.cdnServiceURL, new FileOpUiEvents.DownloadFileBtnClickEvent(), null,
                (data, path) => displayScreenMenuView.SetDisplayTexture(data),
                err => Debug.LogError("[PicMenuController][ShowPic] " + err));
        }
    }
}
