using UnityEngine;

namespace VRMeeting.InitPrefabs
{
    /// <summary>Settings asset of the prefabs the app makes when it starts (PrefabSourceType.InitPrefab).</summary>
    public class InitPrefabSettings : ScriptableObject
    {
    }
}
