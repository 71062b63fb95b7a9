using System;

namespace VRMeeting.Data
{
    /// <summary>
    /// A movie (or a presentation page) converted to HLS: where its playlist is and how long it plays.
    /// </summary>
    [Serializable]
    public class MovieHlsData
    {
        public string filename;
        public string underFolder;
        public string hlsBaseUrl;
        public string hlsFilePath;
        public float totalVideoDuration;

        public string GetHlsFullUrl()
        {
            return hlsBaseUrl + hlsFilePath;
        }
    }
}
