/*
 * User notification codes; the only member, Status, has the explicit value 4.
 */
using FriendGraph;

namespace FriendGraph.Model
{
    internal enum WSUserNotificationCode
    {
        Status = 4,
    }
}
