namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// The kinds of shared content whose usage the OMC metrics service counts.
    /// </summary>
    public enum ContentType
    {
        Unknown = 0,
        Web = 1,
        Desktop = 2,
        Video = 3,
        PPT = 4,
    }
}
