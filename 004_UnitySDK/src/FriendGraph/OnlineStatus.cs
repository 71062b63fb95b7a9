/*
 * String values that a status field may carry. Comparisons must use these exact lowercase,
 * hyphenated strings such as "be-right-back", not the constant names.
 */
namespace FriendGraph
{
    /// <summary>The online statuses the server sends (IOnlineStatus.OnlineStatus).</summary>
    public static class OnlineStatus
    {
        public const string Online = "online";
        public const string Offline = "offline";
        public const string Busy = "busy";
        public const string Idle = "idle";
        public const string BeRightBack = "be-right-back";
        public const string DoNotDisturb = "do-not-disturb";
    }
}
