namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    /// <summary>What a chat row shows: the chat in the list, or a chat found by one of its notes.</summary>
    public enum ChatItemMode
    {
        General,
        SearchNote
    }
}
