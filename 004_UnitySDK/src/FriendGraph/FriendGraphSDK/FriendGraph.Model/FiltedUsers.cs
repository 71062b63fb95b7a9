/*
 * Serializable paged result for IFiltedUsers. Unity fills the protected total, size and from
 * fields and a nested FiltedUsersData, and the interface properties return them as stored. The
 * nested class holds three UserRelationship arrays, one per category.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FriendGraph.Model
{
    [Serializable]
    public class FiltedUsers : IFiltedUsers
    {
        [SerializeField] protected int total;
        [SerializeField] protected int size;
        [SerializeField] protected int from;
        [SerializeField] protected FiltedUsersData data;
        public IFiltedUsers.IFiltedUsersData Data => data;
        public int Total => total;
        public int Size => size;
        public int From => from;

        [Serializable]
        protected class FiltedUsersData : IFiltedUsers.IFiltedUsersData
        {
            /// <summary>
            /// Each array starts empty, so a new instance exposes empty lists rather than null. The
            /// properties return the arrays themselves as IList, so Add or Remove throw
            /// NotSupportedException.
            /// </summary>
            [SerializeField] protected UserRelationship[] all = new UserRelationship[0];
            [SerializeField] protected UserRelationship[] online = new UserRelationship[0];
            [SerializeField] protected UserRelationship[] sameLocation = new UserRelationship[0];

            public IList<IUserRelationship> All => all;
            public IList<IUserRelationship> Online => online;
            public IList<IUserRelationship> SameLocation => sameLocation;
        }
    }
}
