namespace VRMeeting.Menu
{
    /// <summary>
    /// Where the keyboard is opened: in the lobby or in a room.
    /// </summary>
    public enum CurrentKeyboardPlace
    {
        /// <summary>
        /// Lobby is the default (zero) value of this enum.
        /// </summary>
        Lobby,
        Room,
    }
}
