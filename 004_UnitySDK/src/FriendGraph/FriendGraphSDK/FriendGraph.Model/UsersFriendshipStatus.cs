/*
 * Friendship-status container of UserRelationship items. The list constructor assigns the
 * inherited data field, and the parameterless one leaves it to deserialization.
 */
using System;
using System.Collections.Generic;

namespace FriendGraph.Model
{
    [Serializable]
    public class UsersFriendshipStatus : DataContainer<UserRelationship, IFriendshipStatus>, IUsersFriendshipStatus
    {
        public UsersFriendshipStatus(List<UserRelationship> data)
        {
            this.data = data;
        }

        public UsersFriendshipStatus()
        {
        }
    }
}
