namespace VRMeeting
{
    /// <summary>The app's states, as ExitedAppStateEvent names them.</summary>
    public enum AppState
    {
        VRMeetingLobby,
        VRMeetingLoadingModel,
        VRMeetingViewingModel,
        VRMeetingUnloadingModel
    }
}
