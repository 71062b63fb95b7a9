namespace VRMeeting.NewLobby
{
    /// <summary>Which screens show the version-check overlay.</summary>
    public enum VersionCheckOverlayTarget
    {
        All
    }
}
