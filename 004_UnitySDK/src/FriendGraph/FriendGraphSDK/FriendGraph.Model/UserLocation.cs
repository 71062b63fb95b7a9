/*
 * Serializable location record with name, url and service fields. The fields are internal, so code
 * in this assembly can set them, while other callers only read them through getter-only properties
 * for IUserLocation.
 */
using System;
using UnityEngine;

namespace FriendGraph.Model
{
    [Serializable]
    public class UserLocation : IUserLocation
    {
        /// <summary>
        /// <para>UserLocation Name</para>
        /// </summary>
        [SerializeField] internal string name;

        /// <summary>
        /// <para>UserLocation Url</para>
        /// </summary>
        [SerializeField] internal string url;

        /// <summary>
        /// <para>UserLocation Service</para>
        /// <para>
        ///  ex:fz-x2<br></br>
        ///  ex:GrownUp<br></br>
        /// </para>
        /// </summary>
        [SerializeField] internal string service;

        public string Name
        {
            get { return name; }
        }


        public string Url
        {
            get { return url; }
        }


        public string Service
        {
            get { return service; }
        }
    }
}
