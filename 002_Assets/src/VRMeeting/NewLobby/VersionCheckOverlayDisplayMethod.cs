namespace VRMeeting.NewLobby
{
    /// <summary>Whether the version-check overlay opens or closes.</summary>
    public enum VersionCheckOverlayDisplayMethod
    {
        /// <summary>
        /// Implicit values are Open 0 and Close 1; reordering the members changes them.
        /// </summary>
        Open,
        Close
    }
}
