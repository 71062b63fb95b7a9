using System;

namespace VRMeeting.Data
{
    /// <summary>The URLs a stored picture downloads from.</summary>
    [Serializable]
    public class UrlsData
    {
        [Serializable]
        public class UrlData
        {
            public string Url;
        }

        public UrlData[] Urls;
    }
}
