using UnityEngine;

namespace VRMeeting.CommonPrefabs
{
    /// <summary>Settings asset of the prefabs every scene uses (PrefabSourceType.CommonPrefab).</summary>
    public class CommonPrefabSettings : ScriptableObject
    {
    }
}
