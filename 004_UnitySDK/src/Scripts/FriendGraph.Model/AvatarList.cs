/*
 * Serializable avatar list whose public fields default to empty strings, an empty Data and an
 * empty Avatars list. A fresh instance therefore has no null members.
 */
using System;
using System.Collections.Generic;

namespace FriendGraph.Model
{
    using UnityEngine;

    [Serializable]
    public class AvatarList
    {
        public Data data = new Data();
        public string error = string.Empty;
        public string version = string.Empty;

        [Serializable]
        public class Data
        {
            public List<Avatar> Avatars = new List<Avatar>();
        }

        [Serializable]
        public class Avatar
        {
            public string HeadIconDataUrl = string.Empty;
            public string SnapshotDataUrl = string.Empty;
            public string ViveportId = string.Empty;
        }
    }
}
