/*
 * Echo, Notification and UserNotification take the implicit values 0, 1 and 2;
 * FriendGroupNotification is set to 6.
 */
using FriendGraph;

namespace FriendGraph.Model
{
    internal enum WSResKind
    {
        Echo,
        Notification,
        UserNotification,
        FriendGroupNotification = 6,
    }
}
