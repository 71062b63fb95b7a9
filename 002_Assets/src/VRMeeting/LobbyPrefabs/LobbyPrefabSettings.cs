using UnityEngine;

namespace VRMeeting.LobbyPrefabs
{
    /// <summary>Settings asset of the lobby's prefabs (PrefabSourceType.LobbyPrefab).</summary>
    public class LobbyPrefabSettings : ScriptableObject
    {
    }
}
