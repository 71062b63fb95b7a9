namespace VRMeeting.NewLobby.Events.UI
{
    /// <summary>The version check's overlay: what it warns of, whether it opens, and where.</summary>
    public class NewLobbyVersionCheckEvent
    {
        public readonly VersionCheckOverlayDisplayType displayType;
        public readonly VersionCheckOverlayDisplayMethod displayMethod;
        public readonly VersionCheckOverlayTarget target;

        public NewLobbyVersionCheckEvent(VersionCheckOverlayDisplayType displayType, VersionCheckOverlayDisplayMethod displayMethod, VersionCheckOverlayTarget target)
        {
            this.displayType = displayType;
            this.displayMethod = displayMethod;
            this.target = target;
        }
    }
}
