using UnityEngine;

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
    }
}
