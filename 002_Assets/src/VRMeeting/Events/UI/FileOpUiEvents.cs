namespace VRMeeting.Events.UI
{
    /// <summary>
    /// The file operations' data: where a file is kept (its blob) and where a download lands.
    /// </summary>
    public class FileOpUiEvents
    {
        [System.Serializable]
        public class FileBlobInfoData
        {
            public string cdnServiceURL;
        }

        public class DownloadFileBtnClickEvent
        {
            public string landingPath;
            public string filename;
            public string underFolder;
        }
    }
}
