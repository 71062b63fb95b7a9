namespace VRMeeting
{
    /// <summary>
    /// The order in which the app's parts hear of its pause and quit (first first).
    /// </summary>
    public enum VRMeetingAppLifeCyclePriority
    {
        CaptionManager,
        GeniePdfMenuController,
        GeniePptMenuController,
        GenieMovieMenuController,
        GeniePicMenuController,
        NoteDevice,
        TALRATIXCommunityManager,
    }
}
