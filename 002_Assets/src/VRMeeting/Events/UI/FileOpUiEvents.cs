namespace VRMeeting.Events.UI
{
    /// <summary>
    /// The file operations' data: the room's files (name, folder, where each is kept) and where a download lands.
    /// </summary>
    public class FileOpUiEvents
    {
        [System.Serializable]
        public class FileBlobInfoData
        {
            public string cdnServiceURL;
        }

        [System.Serializable]
        public class SingleFileData
        {
            public string name;
            public string underFolder;
            public FileBlobInfoData blobData;
        }

        public class DownloadFileBtnClickEvent
        {
            public string landingPath;
            public string filename;
            public string underFolder;
        }
    }
}
