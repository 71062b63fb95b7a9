using UnityEngine;
using VRAvatar;

namespace VRMeeting
{
    /// <summary>
    /// A user's avatar in the room, its body's root object and the controller of its meshes.
    /// </summary>
    public class VRMeetingAvatar : MonoBehaviour
    {
        public GameObject root;

        public VRAvatarController avatarController;
    }
}
