/*
 * UserInfo extended with one serialized flag, showOnlineStatus, exposed read-only through
 * IShowOnlineStatus.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

namespace FriendGraph.Model
{
    [Serializable]
    public class ShowOnlineStatusResp : UserInfo, IShowOnlineStatus
    {
        [SerializeField] protected bool showOnlineStatus;

        /// <summary>
        /// ShowOnlineStatus
        /// <para>
        /// ex: true<br></br>
        /// ex: false<br></br>
        /// </summary>
        public bool ShowOnlineStatus
        {
            get { return showOnlineStatus; }
        }
    }
}
