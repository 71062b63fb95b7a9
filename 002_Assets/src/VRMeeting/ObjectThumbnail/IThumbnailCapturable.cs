using UnityEngine;

namespace VRMeeting.ObjectThumbnail
{
    /// <summary>An object whose picture the thumbnail manager takes: it keeps the last one (none when disposed).</summary>
    public interface IThumbnailCapturable
    {
        Texture2D Thumbnail { get; set; }
    }
}
