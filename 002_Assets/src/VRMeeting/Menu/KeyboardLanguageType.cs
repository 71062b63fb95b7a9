namespace VRMeeting.Menu
{
    /// <summary>
    /// The layouts of the multi-language keyboard; VIEWER_CANVAS is the desktop viewer's, which hands on each key.
    /// </summary>
    public enum KeyboardLanguageType
    {
        /// <summary>
        /// Declaration order fixes the values: ENG is 0, VIEWER_CANVAS is 1.
        /// </summary>
        ENG,
        VIEWER_CANVAS,
    }
}
