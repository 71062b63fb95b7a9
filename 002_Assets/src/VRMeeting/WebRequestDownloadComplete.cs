namespace VRMeeting
{
    /// <summary>A finished download: the bytes and where they landed.</summary>
    public delegate void WebRequestDownloadComplete(byte[] data, string path);
}
