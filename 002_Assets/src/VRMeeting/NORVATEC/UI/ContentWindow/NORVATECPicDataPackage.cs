using UnityEngine;
using VRMeeting.Events.UI;

namespace VRMeeting.NORVATEC.UI.ContentWindow
{
    /// <summary>What a picture window shows: the file, its decoded picture, and whether it opens as a 360 picture.</summary>
    public class NORVATECPicDataPackage
    {
        public readonly FileOpUiEvents.SingleFileData fileData;
        public readonly Texture2D texture;
        public readonly bool is360Mode;

        public NORVATECPicDataPackage(FileOpUiEvents.SingleFileData fileData, Texture2D texture, bool is360Mode)
        {
            this.fileData = fileData;
            this.texture = texture;
            this.is360Mode = is360Mode;
        }
    }
}
