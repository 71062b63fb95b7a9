using System;

namespace VRMeeting.Data
{
    /// <summary>A stored picture asked for by its S3 key.</summary>
    [Serializable]
    public class RetrieveDeepLinkImageUrlByS3KeyInputData
    {
        public string s3Key;
    }
}
