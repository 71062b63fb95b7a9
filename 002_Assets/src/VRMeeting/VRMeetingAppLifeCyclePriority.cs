namespace VRMeeting
{
    /// <summary>
    /// The order in which the app's parts hear of its pause and quit (first first).
    /// </summary>
    public enum VRMeetingAppLifeCyclePriority
    {
        CaptionManager,
        GenieMovieMenuController,
        GeniePdfMenuController,
        GeniePicMenuController,
        GeniePptMenuController,
        NoteDevice,
        TALRATIXCommunityManager,
    }
}
