namespace VRMeeting
{
    /// <summary>How a group of prefab settings is loaded.</summary>
    public enum PrefabComponentLoading
    {
        FromResources,
        FromAddressableAssets
    }
}
