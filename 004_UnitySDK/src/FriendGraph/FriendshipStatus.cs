namespace FriendGraph
{
    /// <summary>
    /// Values of IFriendshipStatus.Status: how the current user stands to another user.
    /// </summary>
    public static class FriendshipStatus
    {
        public const string None = "none";
        public const string Friend = "friend";
        public const string ReceiveRequest = "receiveRequest";
        public const string SendRequest = "sendRequest";
    }
}
