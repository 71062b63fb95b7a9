using System;

namespace VRMeeting.Data
{
    /// <summary>
    /// A request about a page of a shared document: which page, its view (move, scale) and whether it is shared.
    /// </summary>
    [Serializable]
    public class FilePdfInputData
    {
        public string version;
        public string filepath;
        public string underFolder;
        public string token;
        public string Uid;
        public int PageIndex;
        public bool IsShare;
        public float moveX;
        public float moveY;
        public float scale;
    }
}
