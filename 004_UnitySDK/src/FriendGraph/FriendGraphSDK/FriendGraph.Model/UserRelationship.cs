using System;
using UnityEngine;

namespace FriendGraph.Model
{
    /// <summary>
    /// UserStatus plus relationship and presence fields. Each field is serialized under its own
    /// name.
    /// </summary>
    [Serializable]
    public class UserRelationship : UserStatus, IUserRelationship
    {
        [SerializeField] private long createTime;
        [SerializeField] private string headIconDataUrl;
        [SerializeField] private string status;

        [SerializeField] private string onlineLocation;
        [SerializeField] private string onlineStatus;
        [SerializeField] private string onlineLocationUrl;

        /// <summary>
        /// favorite is protected while the other fields are private, so only subclasses or
        /// deserialization can set it.
        /// </summary>
        [SerializeField] protected bool favorite;

        /// <summary>
        /// Declaring the two-argument constructor removes the implicit parameterless one, so this
        /// one must be written out for code that needs an empty instance.
        /// </summary>
        public UserRelationship()
        {
        }

        /// <summary>
        /// Sets only the icon and the status. Every other field keeps its default: null, 0 or
        /// false.
        /// </summary>
        public UserRelationship(string headIconDataUrl, string status)
        {
            this.headIconDataUrl = headIconDataUrl;
            this.status = status;
        }

        /// <summary>
        /// User's head icon url
        /// <para><b>Uri example: "data:image/jpeg;base64,"</b></para>
        /// <para><b>No example</b></para>
        /// <para><b>such as :[null, ""]</b></para>
        /// </summary>
        public string HeadIconDataUrl
        {
            get => headIconDataUrl;
            set => headIconDataUrl = value;
        }

        /// <summary>
        /// User's summary, about 200 word.
        /// <para><b>Uri example: Don't say goodbye, say parting.</b></para>
        /// <para><b>Such as : Very hungry and want drink some soup.</b></para>
        /// </summary>
        public string Status
        {
            get => status;
            set => status = value;
        }

        /// <summary>
        /// Created time
        /// <para><b>Uri example: "createdTime":1672729886000</b></para>
        /// <para><b>Such as : [1588145566000, 1676260666000]</b></para>
        /// </summary>
        public long CreateTime
        {
            get => createTime;
            set => createTime = value;
        }

        /// <summary>
        /// <para><b>Uri example: "onlineLocation":"08twogxe0usu38"</b></para>
        /// <para><b>Such as: [null, "b6burixewgc9f2", "h9nisal6dzaday"]</b></para>
        /// </summary>
        public string OnlineLocation
        {
            get => onlineLocation;
            set => onlineLocation = value;
        }

        /// <summary>
        /// Online Status,
        /// <para><b>weather user online</b></para>
        /// <para><b>"onlineStatus": "offline"</b></para>
        /// <para>
        /// Options: <br></br>
        /// <b>"offline"</b><br></br>
        /// <b>"online"</b><br></br>
        /// </para>
        /// </summary>
        public string OnlineStatus
        {
            get => onlineStatus;
            set => onlineStatus = value;
        }

        /// <summary>
        /// User location Url
        /// </summary>
        public string OnlineLocationUrl
        {
            get => onlineLocationUrl;
            set => onlineLocationUrl = value;
        }

        /// <summary>
        /// This is user's flag that toggle "favorite friend"(preferred friend)  status.
        /// <para>1 is favorite </para>
        /// <para>0 is no favorite </para>
        /// <para>Other values are false </para>
        /// </summary>
        public bool Favorite
        {
            // Read-only. It reads the bool field favorite, so the value is only true or false.
            get => favorite;
        }
    }
}
