namespace VRMeeting.Events.UI
{
    public enum FileType
    {
        Pdf,
        PowerPoint,
        Movie,
        Picture
    }
}
