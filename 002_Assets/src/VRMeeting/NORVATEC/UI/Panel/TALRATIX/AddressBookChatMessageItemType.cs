namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    /// <summary>A conversation row: a user's note, a system note of the chat, or a date line.</summary>
    public enum AddressBookChatMessageItemType
    {
        User,
        System,
        DateLine
    }
}
