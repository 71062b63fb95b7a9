using UnityEngine;
using VRAvatar.AvatarData;

namespace VRMeeting.NewLobby.DressingRoom
{
    /// <summary>
    /// The avatar creator's state: the avatar the user made last (null until they make one).
    /// </summary>
    public class VRMeetingAvatarCreatorManager : MonoBehaviour
    {
        public static VRMeetingAvatarCreatorManager instance;

        public VRAvatarData CurrentAvatarData { get; set; }

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
