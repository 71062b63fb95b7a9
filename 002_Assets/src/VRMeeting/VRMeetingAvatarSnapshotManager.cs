using System;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// The pictures of avatars: the user's own snapshot from the cache, and putting a picture on a material.
    /// </summary>
    public class VRMeetingAvatarSnapshotManager : MonoBehaviour
    {
        public static VRMeetingAvatarSnapshotManager instance;

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// The snapshot of the user's avatar as last taken (with the avatar's gender and whether it is a default one).
        /// Snapshots are taken by the avatar system, which this fragment does not hold: the cache has none to give.
        /// </summary>
        public void LoadSelfAvatarSnapshotFromCache(Action<Texture2D, int, bool> onLoaded, Action<string> onFailed)
        {
            onFailed?.Invoke("No avatar snapshot in the cache");
        }

        /// <summary>
        /// The snapshot of a user's avatar (with its gender and whether it is a default one). Snapshots are taken by the
        /// avatar system, which this fragment does not hold: there is none to give, and the caller shows its default.
        /// </summary>
        public void LoadAvatarSnapshot(Users.User user, Action<Texture2D, int, bool> onLoaded, Action<string> onFailed)
        {
            onFailed?.Invoke("No avatar snapshot of " + user.Profile.Id);
        }

        /// <summary>Shows the avatar picture with the material (its main texture).</summary>
        public static void SetupAvatarTexture(Texture2D texture, Material material, int genderIdx, bool isDefaultAvatar)
        {
            Debug.Log("[VRMeetingAvatarSnapshotManager][SetupAvatarTexture] Gender: " + genderIdx + ", default avatar: " + isDefaultAvatar);
            material.mainTexture = texture;
        }
    }
}
