namespace VRMeeting.Events.UI
{
    /// <summary>
    /// The file operations' data: the room's files (name, folder, where each is kept) and where a download lands.
    /// </summary>
    public class FileOpUiEvents
    {
        /// <summary>A copy of a file in a storage area (location) of the blob service.</summary>
        [System.Serializable]
        public class BlobServiceUrlData
        {
            public int idx;
            public string location;
            public string url;
        }

        /// <summary>The polygon-streaming service's record of a model file (its status and stream).</summary>
        [System.Serializable]
        public class PolygonServiceData
        {
            public string fileUrl;
        }

        [System.Serializable]
        public class FileBlobInfoData
        {
            public string cdnServiceURL;
            public BlobServiceUrlData[] blobServiceURL;
            public PolygonServiceData polygonService;
        }

        [System.Serializable]
        public class SingleFileData
        {
            public string name;
            public string underFolder;
            public long lastWriteTimeStamp;
            public FileBlobInfoData blobData;
        }

        [System.Serializable]
        public class ShowFileListEvent
        {
            public SingleFileData[] files;
        }

        public class DownloadFileBtnClickEvent
        {
            public string landingPath;
            public string filename;
            public string underFolder;
        }
    }
}
