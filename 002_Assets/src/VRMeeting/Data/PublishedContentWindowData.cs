using System;
using System.Linq;

namespace VRMeeting.Data
{
    /// <summary>
    /// A content window published to the room, as the web service keeps it and the room's members share it: its owner
    /// and co-owners, its content (type and file), its transform, and its locks.
    /// </summary>
    [Serializable]
    public class PublishedContentWindowData
    {
        public string guid;
        public string token;
        public string ownerId;
        public string ownerName;
        /// <summary>Account ids of the co-owners, comma separated.</summary>
        public string coOwnerIds;
        /// <summary>pic, pdf, mov, ... (as the permanent-room rules name them).</summary>
        public string contentType;
        public string filename;
        public string underFolder;
        public bool isPublishedByRoomCreator;
        public bool isLocked;
        public bool isFlat;
        public bool isLockTransform;
        public float posX;
        public float posY;
        public float posZ;
        public float rotEulerX;
        public float rotEulerY;
        public float rotEulerZ;
        public float scaleX = 1.0f;
        public float scaleY = 1.0f;
        public float scaleZ = 1.0f;

        public bool IsCoOwnerEmpty()
        {
            return string.IsNullOrEmpty(coOwnerIds);
        }

        public bool HasCoOwnerId(string inId)
        {
            return !IsCoOwnerEmpty() && coOwnerIds.Split(',').Contains(inId);
        }
    }

    [Serializable]
    public class UpdateContentWindowLockedInputData
    {
        public string guid;
        public bool isLocked;
    }

    [Serializable]
    public class UpdateContentWindowFlatInputData
    {
        public string guid;
        public bool isFlat;
    }

    [Serializable]
    public class UpdateContentWindowLockTransformInputData
    {
        public string guid;
        public bool lockTransform;
    }
}
