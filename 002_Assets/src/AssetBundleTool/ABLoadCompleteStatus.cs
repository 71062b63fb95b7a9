using UnityEngine;

namespace AssetBundleTool
{
    /// <summary>What loading a model's asset bundle gave: its main object (an asset, not in the scene), its name and its faces.</summary>
    public struct ABLoadCompleteStatus
    {
        public bool isSuccess;
        public GameObject assetGameObjectObject;
        public string assetBundleMainObjectName;
        public int faceCount;
    }
}
