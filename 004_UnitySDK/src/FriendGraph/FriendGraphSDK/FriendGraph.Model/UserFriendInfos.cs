/*
 * Users list that also carries a userIri field, read through Iri.
 */
using System;
using UnityEngine;

namespace FriendGraph.Model
{
    [Serializable]
    public class UserFriendInfos : Users, IUserFriendInfos
    {
        [SerializeField] protected string userIri;
        public string Iri => userIri;
    }
}
