using CommonComponent;
using UnityEngine;
using VRMeeting.Events.AvatarEvents;

namespace VRMeeting
{
    /// <summary>
    /// The avatars of the room; SelfAvatar is the local user's own, once the avatar system has made it.
    /// </summary>
    public class VRMeetingAvatarManager : MonoBehaviour
    {
        private static VRMeetingAvatarManager avatarManager;

        public static VRMeetingAvatarManager instance
        {
            get
            {
                if (!avatarManager)
                {
                    avatarManager = FindObjectOfType<VRMeetingAvatarManager>();
                }
                return avatarManager;
            }
        }

        public VRMeetingAvatar SelfAvatar { get; set; }

        /// <summary>
        /// Makes the local user's avatar at the pose given and announces it (CreateAvatarEvent). Its body, which the
        /// remaining options shape, is the avatar system's, which is not here.
        /// </summary>
        public void CreateSelfAvatar(int avatarIndex, Vector3 position, Quaternion rotation, bool isMirror, bool isHidden, bool is3DofController)
        {
            GameObject avatarObj = new GameObject("SelfAvatar");
            SelfAvatar = avatarObj.AddComponent<VRMeetingAvatar>();
            SelfAvatar.root = new GameObject("Root");
            SelfAvatar.root.transform.SetParent(avatarObj.transform, false);
            SelfAvatar.root.transform.position = position;
            SelfAvatar.root.transform.rotation = rotation;
            Debug.Log("[VRMeetingAvatarManager][CreateSelfAvatar] at " + position + ", 3DoF: " + is3DofController);
            EventBus.TriggerEvent(new CreateAvatarEvent(true));
        }

        public void DestroySelfAvatar()
        {
            if (SelfAvatar != null)
            {
                Destroy(SelfAvatar.gameObject);
                SelfAvatar = null;
            }
        }
    }
}
