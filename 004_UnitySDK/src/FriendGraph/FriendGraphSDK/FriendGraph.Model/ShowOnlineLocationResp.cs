/*
 * UserInfo extended with one serialized flag, showOnlineLocation, exposed read-only through
 * IShowOnlineLocation.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

namespace FriendGraph.Model
{
    [Serializable]
    public class ShowOnlineLocationResp : UserInfo, IShowOnlineLocation
    {
        [SerializeField] protected bool showOnlineLocation;

        /// <summary>
        /// ShowOnlineLocation
        /// <para>
        /// ex: true<br></br>
        /// ex: false<br></br>
        /// </summary>
        public bool ShowOnlineLocation
        {
            get { return showOnlineLocation; }
        }
    }
}
