namespace VRMeeting.NewLobby
{
    /// <summary>What the version-check overlay warns of.</summary>
    public enum VersionCheckOverlayDisplayType
    {
        /// <summary>
        /// Implicit values are 0, 1 and 2 in order; inserting a member shifts the later ones.
        /// </summary>
        ServerVersion,
        ClientVersion,
        IconHint
    }
}
