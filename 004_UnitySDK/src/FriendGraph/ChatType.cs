namespace FriendGraph
{
    /// <summary>
    /// Values of IChatBase.Type.
    /// </summary>
    public static class ChatType
    {
        public const string Private_Chat = "private";
        public const string Group_Chat = "group";
    }
}
