using System;

namespace VRMeeting
{
    /// <summary>
    /// The web service's answer about a user's note storage: bytes uploaded, and the limit of the user's plan.
    /// </summary>
    [Serializable]
    public class GetUploadedSizeResponseData
    {
        public long UploadedSize;
        public long SizeLimit;
    }
}
