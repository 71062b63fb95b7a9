using System;

namespace VRMeeting.Data
{
    /// <summary>
    /// A note request to the web service: the user, and for an upload the image (PNG, base64) and where it was taken.
    /// </summary>
    [Serializable]
    public class NoteRequestData
    {
        public string UserId;
        public string Png;
        public int Width;
        public int Height;
        public bool IsPublished;
    }
}
