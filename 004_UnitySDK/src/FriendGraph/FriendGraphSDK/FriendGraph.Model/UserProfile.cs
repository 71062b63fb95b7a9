using System;
using UnityEngine;

namespace FriendGraph.Model
{
    /// <summary>
    /// Adds a snapshot image data URL to UserRelationship. Callers must treat both null and empty
    /// as having no snapshot.
    /// </summary>
    [Serializable]
    public class UserProfile : UserRelationship, IUserProfile
    {
        [SerializeField] protected string snapshotDataUrl;

        /// <summary>
        /// Snapshot, it is image data that user captures.
        /// <para><b>Uri example: "data:image/jpeg;base64,"</b></para>
        /// <para><b>No example</b></para>
        /// <para><b>such as :[null, ""]</b></para>
        /// </summary>
        public string SnapshotDataUrl
        {
            get => snapshotDataUrl;
            set => snapshotDataUrl = value;
        }
    }
}
