using System.Collections.Generic;
using FriendGraph;
using FriendGraph.Business;
using VRMeeting.Users;

namespace VRMeeting.Events.FriendGraph
{
    /// <summary>The signed-in user's chat list was retrieved again: the chats that left it and the ones that joined it.</summary>
    public class FriendGraphChatsChanged
    {
        public readonly List<IChat> removedChats;
        public readonly List<IChat> newChats;

        public FriendGraphChatsChanged(List<IChat> removedChats, List<IChat> newChats)
        {
            this.removedChats = removedChats;
            this.newChats = newChats;
        }
    }

    /// <summary>A note arrived in a chat (the chat's target iri as the signed-in user names it).</summary>
    public class FriendGraphNoteChanged
    {
        public readonly string chatIri;
        public readonly INote note;

        public FriendGraphNoteChanged(string chatIri, INote note)
        {
            this.chatIri = chatIri;
            this.note = note;
        }
    }

    /// <summary>A chat's profile, members or mute state changed.</summary>
    public class FriendGraphChatUpdateEvent
    {
        public readonly IChat targetChat;
        public readonly long requestTime;

        public FriendGraphChatUpdateEvent(IChat targetChat, long requestTime)
        {
            this.targetChat = targetChat;
            this.requestTime = requestTime;
        }
    }

    /// <summary>The server says the chat list changed: lists read it again.</summary>
    public class FriendGraphChatListRefresh
    {
    }

    /// <summary>The periodic refresh of the address book's data.</summary>
    public class FriendGraphAutoRefresh
    {
    }

    /// <summary>The signed-in user's friend list was retrieved again.</summary>
    public class FriendGraphFriendListChanged
    {
    }

    public enum TargetUI
    {
        NICKNAME,
        LOCATION_AND_STATUS
    }

    /// <summary>One user's row data changed: a nickname, or their online location and status.</summary>
    public class FriendGraphFriendListUpdateItem
    {
        public readonly TargetUI targetUI;
        public readonly IUser targetUser;
        public readonly string nickName;
        public readonly UserOnLineLocationInfo locationInfo;

        public FriendGraphFriendListUpdateItem(TargetUI targetUI, IUser targetUser, string nickName)
        {
            this.targetUI = targetUI;
            this.targetUser = targetUser;
            this.nickName = nickName;
        }

        public FriendGraphFriendListUpdateItem(TargetUI targetUI, IUser targetUser, UserOnLineLocationInfo locationInfo)
        {
            this.targetUI = targetUI;
            this.targetUser = targetUser;
            this.locationInfo = locationInfo;
        }
    }

    /// <summary>Another user's online status or locations changed.</summary>
    public class FriendGraphOtherUserOnlineStatusChanged
    {
        public readonly string userIri;
        public readonly UserStatus onlineStatusType;
        public readonly IUserLocation[] Locations;

        public FriendGraphOtherUserOnlineStatusChanged(string userIri, UserStatus onlineStatusType, IUserLocation[] locations)
        {
            this.userIri = userIri;
            this.onlineStatusType = onlineStatusType;
            Locations = locations;
        }
    }

    /// <summary>The signed-in user's own data changed.</summary>
    public class FriendGraphCurrentUserDataChanged
    {
    }

    /// <summary>The business community's chats were retrieved again: the chats that left and the chats that came.</summary>
    public class BusinessCommunityChatsChanged
    {
        public readonly List<IBusinessChat> removedChats;
        public readonly List<IBusinessChat> addedChats;

        public BusinessCommunityChatsChanged(List<IBusinessChat> removedChats, List<IBusinessChat> addedChats)
        {
            this.removedChats = removedChats;
            this.addedChats = addedChats;
        }
    }
}
