/*
 * UserInfo extended with online location, status and location URL. Each is a protected serialized
 * field wrapped by a read-write property for IUserOnLineInfoStatus, so the stored value is
 * returned unchanged.
 */
using System;
using UnityEngine;

namespace FriendGraph.Model
{
    [Serializable]
    public class UserOnLineInfoStatus : UserInfo, IUserOnLineInfoStatus
    {
        [SerializeField] protected string onlineLocation;
        [SerializeField] protected string onlineStatus;
        [SerializeField] protected string onlineLocationUrl;

        /// <summary>
        /// OnlineLocation type is Actor IRI
        /// <para>EX: 016a7voxwpp62</para>
        /// </summary>
        public string OnlineLocation
        {
            get => onlineLocation;
            set => onlineLocation = value;
        }

        // ex: offline
        public string OnlineStatus
        {
            get => onlineStatus;
            set => onlineStatus = value;
        }
        
        public string OnlineLocationUrl
        {
            get => onlineLocationUrl;
            set => onlineLocationUrl = value;
        }
    }
}
