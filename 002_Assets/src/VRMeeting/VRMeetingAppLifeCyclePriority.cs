namespace VRMeeting
{
    /// <summary>The order in which the app's pause and quit callbacks run (lowest first).</summary>
    public enum VRMeetingAppLifeCyclePriority
    {
        CaptionManager,
        GeniePdfMenuController,
        GeniePptMenuController,
        GenieMovieMenuController,
        GeniePicMenuController,
        NoteDevice,
        TALRATIXCommunityManager,
        TelemetryManager
    }
}
