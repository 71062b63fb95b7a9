using UnityEngine;

namespace VRMeeting.InMeetingPrefabs
{
    /// <summary>Settings asset of the meeting room's prefabs (PrefabSourceType.InMeetingPrefab).</summary>
    public class InMeetingPrefabSettings : ScriptableObject
    {
    }
}
