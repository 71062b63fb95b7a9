using System;

namespace VRMeeting.Data
{
    /// <summary>
    /// The shared PDF's view as the web service keeps it.
    /// </summary>
    [Serializable]
    public class PdfFileData
    {
        public float moveX;
        public float moveY;
        public float scale;
    }
}
