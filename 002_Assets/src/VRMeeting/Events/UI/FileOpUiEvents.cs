namespace VRMeeting.Events.UI
{
    /// <summary>
    /// The content browser's file data handed on with its events (their members come with the files that read them).
    /// </summary>
    public class FileOpUiEvents
    {
        public class FileBlobInfoData
        {
        }
    }
}
