namespace VRMeeting
{
    /// <summary>The order in which the app's quit callbacks run (lowest first).</summary>
    public enum VRMeetingAppLifeCyclePriority
    {
        GeniePdfMenuController,
        GeniePptMenuController,
        GenieMovieMenuController,
        GeniePicMenuController,
        NoteDevice
    }
}
