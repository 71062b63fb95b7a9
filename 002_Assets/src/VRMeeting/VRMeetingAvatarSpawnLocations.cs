using UnityEngine;

namespace VRMeeting
{
    /// <summary>The object whose VRMeetingAvatarSpawnInfo components are the room's spawn points.</summary>
    public class VRMeetingAvatarSpawnLocations : MonoBehaviour
    {
    }
}
