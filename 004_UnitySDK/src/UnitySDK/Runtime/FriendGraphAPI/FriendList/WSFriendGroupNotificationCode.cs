/*
 * Friend-group notification codes; numbering starts at 1, so a default value of 0 matches no
 * member.
 */
using FriendGraph;

namespace FriendGraph.Model
{
    internal enum WSFriendGroupNotificationCode
    {
        Add = 1,
        Remove = 2,
    }
}
