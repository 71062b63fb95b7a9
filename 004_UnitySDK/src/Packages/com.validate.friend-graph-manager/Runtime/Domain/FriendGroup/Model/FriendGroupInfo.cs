/*
 * Base for friend-group models that stores a group id, name, member count and member list.
 * FriendGroupInfo keeps its members as online-status objects, while FriendGroup keeps them as
 * plain strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FriendGraph.Model
{
    public abstract class FriendGroupBase<T, V> : IFriendGroupBase<V>
        where T : V
    {
        [SerializeField]
        internal String categoryId;
        
        [SerializeField]
        internal String name;
        
        /// <summary>
        /// Stored apart from the list and never recomputed, so it can differ from members.Count.
        /// </summary>
        [SerializeField]
        internal Int32 membersNum;
        
        [SerializeField]
        internal List<T> members = new List<T>();

        public new String Name
        {
            get { return name; }
        }

        public new String FriendGroupID
        {
            get { return categoryId; }
        }

        public new Int32 MembersNum
        {
            get { return membersNum; }
        }

        public new List<V> Members
        {
            // Casts each element into a new list, so changes to the result do not reach the group.
            get { return members.ConvertAll((a) => (V)a); }
        }
    }
    
    [Serializable]
    public class FriendGroupInfo : FriendGroupBase<UserOnLineInfoStatus, IUserOnLineInfoStatus>, IFriendGroupInfo
    {
    }

    [Serializable]
    public class FriendGroup : FriendGroupBase<String, String>, IFriendGroup
    {
     
    }
}
