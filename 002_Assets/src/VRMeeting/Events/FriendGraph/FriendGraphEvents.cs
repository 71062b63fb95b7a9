using System.Collections.Generic;
using FriendGraph.Business;

namespace VRMeeting.Events.FriendGraph
{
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

    /// <summary>The signed-in user's FriendGraph profile changed.</summary>
    public class FriendGraphCurrentUserDataChanged
    {
    }
}
