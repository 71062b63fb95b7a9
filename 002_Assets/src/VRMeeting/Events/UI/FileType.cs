namespace VRMeeting.Events.UI
{
    /// <summary>
    /// The kinds of file the app opens.
    /// </summary>
    public enum FileType
    {
        Unknown,
        Video,
        PowerPoint,
    }
}
