/*
 * Notification codes with fixed explicit values 1 to 11, each naming a friend, note, group chat or
 * online status update type.
 */
using FriendGraph;

namespace FriendGraph.Model
{
    internal enum WSNotificationCode
    {
        FriendList = 1,
        FriendReceiveRequest = 2,
        FriendSendRequest = 3,
        NoteUpdate = 4,
        GroupChatProfileUpdate = 5,
        GroupChatMemberUpdate = 6,
        GroupChatJoinOrLeave = 7,
        ChatListUpdate = 8,
        MutedNoteUpdate = 9,
        NoteReadNumUpdate = 10,
        OtherUserOnlineStatusUpdate = 11,
    }
}
