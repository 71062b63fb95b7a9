using UnityEngine;

namespace VRMeeting
{
    /// <summary>A finished picture download: the decoded texture and where the file landed.</summary>
    public delegate void WebRequestDownloadTextureComplete(Texture2D texture, string landingPath);
}
