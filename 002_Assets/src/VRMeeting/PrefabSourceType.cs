namespace VRMeeting
{
    /// <summary>The groups of prefab settings: at init, common to every scene, the lobby's, the meeting's.</summary>
    public enum PrefabSourceType
    {
        InitPrefab,
        CommonPrefab,
        LobbyPrefab,
        InMeetingPrefab
    }
}
