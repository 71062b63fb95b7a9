using CommonComponent;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The content browser in the tablet's middle panel as far as the model debug menu uses it (no file of the repo shows
    /// its list): the room's files from the web service, and a file opened by its index as the browser opens it (a
    /// model 2 m in front of the headset, a document, movie or picture in its viewer; a file of no other kind stays shut).
    /// </summary>
    public class FileBrowserController : SubMenuController
    {
        private FileOpUiEvents.SingleFileData[] files = new FileOpUiEvents.SingleFileData[0];

        protected override void SetMenuView(MenuView view)
        {
        }

        protected override void CreateMenuModel()
        {
        }

        public override void Init()
        {
            base.Init();
            FileAndTokenData data = new FileAndTokenData();
            data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            data.filepath = string.Empty;
            data.viveportId = VRMeetingDataManager.instance.UsersData.Me.Profile.ViveportId;
            new VrMeetingWebServiceHelper().GetFileListRequest(data, theEvent => files = theEvent.files,
                err => Debug.LogError("[FileBrowserController][Init] " + err));
        }

        public void OpenFile(int index)
        {
            if (index < 0 || index >= files.Length)
            {
                Debug.LogError("[FileBrowserController][OpenFile] no file " + index + " of " + files.Length);
                return;
            }
            FileOpUiEvents.SingleFileData file = files[index];
            string folder = file.underFolder ?? string.Empty;
            Debug.Log("[FileBrowserController][OpenFile] " + folder + file.name);
            switch (System.IO.Path.GetExtension(file.name).ToLowerInvariant())
            {
                case ".pdf":
                    EventBus.TriggerEvent(new OpenPdfFileEvent(file.name, folder, file.blobData));
                    break;
                case ".ppt":
                case ".pptx":
                    EventBus.TriggerEvent(new OpenPptFileEvent(file.name, folder));
                    break;
                case ".mp4":
                    EventBus.TriggerEvent(new OpenMovieFileEvent(file.name, folder));
                    break;
                case ".png":
                case ".jpg":
                    EventBus.TriggerEvent(new OpenPictureFileEvent(file.name, folder, file.blobData));
                    break;
                case ".ab":
                case ".obj":
                case ".zip":
                case "" when !string.IsNullOrEmpty(file.blobData.polygonService?.fileUrl):
                    Transform head = VRSystem.instance.HmdManager.CameraHeadObj.transform;
                    Vector3 forward = new Vector3(head.forward.x, 0f, head.forward.z).normalized;
                    Vector3 position = new Vector3(head.position.x, 0f, head.position.z) + forward * 2f;
                    EventBus.TriggerEvent(new Open3DModelFileEvent(file.name, file.underFolder, file.blobData, position, file.lastWriteTimeStamp, null));
                    break;
                default:
                    Debug.LogWarning("[FileBrowserController][OpenFile] " + file.name + " not handled");
                    break;
            }
        }
    }
}
