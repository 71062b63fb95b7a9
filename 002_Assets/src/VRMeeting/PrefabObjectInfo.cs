using System;
using UnityEngine.AddressableAssets;

namespace VRMeeting
{
    /// <summary>
    /// Where one group of prefab settings is loaded from: a Resources path or an addressable asset.
    /// </summary>
    [Serializable]
    public class PrefabObjectInfo
    {
        public PrefabSourceType sourceType;
        public PrefabComponentLoading loadingSetting;
        public string prefabComponentsResourcePath;
        public AssetReference prefabComponentAssets;
    }
}
