using UnityEngine;
using VRAvatar;

namespace VRMeeting
{
    /// <summary>
    /// A user's avatar in the room and the controller of its meshes.
    /// </summary>
    public class VRMeetingAvatar : MonoBehaviour
    {
        public VRAvatarController avatarController;
    }
}
