namespace VRMeeting.SessionState
{
    /// <summary>The app's states, as StateToChangeEvent carries them.</summary>
    public enum States
    {
        SPACE_CHOOSING,
        Initial,
        LogIn,
        SceneLobby,
        InMeeting
    }
}
