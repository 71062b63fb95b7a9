using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The picture a viewer shows: its file, where it is kept, and who shows it.
    /// </summary>
    public class PicMenuModel
    {
        public string Filename { get; set; }

        public string UnderFolder { get; set; }

        public FileOpUiEvents.FileBlobInfoData BlobInfoData { get; set; }

        public string PresenterId { get; set; }
    }
}
