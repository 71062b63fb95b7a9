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
            public BlobServiceUrlData[] thumbnailBlobServiceURL;
            public bool is360Img;

            /// <summary>The URL of the file's copy in the storage area (the first copy when that area has none).</summary>
            public string GetBlobUrl(string inLocation)
            {
                return GetUrl(blobServiceURL, inLocation);
            }

            public string GetThumbnailBlobUrl(string inLocation)
            {
                return GetUrl(thumbnailBlobServiceURL, inLocation);
            }

            private static string GetUrl(BlobServiceUrlData[] inUrls, string inLocation)
            {
                if (null == inUrls || 0 == inUrls.Length)
                {
                    return string.Empty;
                }
                BlobServiceUrlData tempUrl = System.Array.Find(inUrls, u => u.location == inLocation);
                return (tempUrl ?? inUrls[0]).url;
            }
        }

        [System.Serializable]
        public class SingleFileData
        {
            public string name;
            public string underFolder;
            public long lastWriteTimeStamp;
            public FileBlobInfoData blobData;
            public string thumbnailS3Key;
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
