/*
 * Read-only pair: a used flag and the user ID it belongs to.
 */
namespace FriendGraph
{
    /// <summary>
    /// 功能狀態
    /// </summary>
    public interface ICommunityServiceUsed
    {
        bool IsUsed { get; }
        string UserId { get; }
    }
}
