/*
 * An inspector-editable asset holding cache sizes. Whenever Unity enables it, it forwards the
 * serialized memory size, disk flag and disk size to DownloadingCache.InitDiskCache.
 * ClearDiskCache also forwards to DownloadingCache.
 */
using UnityEngine;

namespace Valsafen
{
    [DefaultExecutionOrder(-100)]
    public class CacheSettings : ScriptableObject
    {
        [Header("Cache")]
        [Space(5)]
        [Tooltip("All data source share the same memory cache size in megabytes")]
        [SerializeField]
        [Range(0, 1024)]
        public int memoryCacheSize = 64;

        [Tooltip("Enable http disk cache")]
        public bool diskCache = true;

        [Tooltip("Support http disk cache , it will do nothing when it comes to streaming assets or disk file")]
        [SerializeField]
        [Range(0, 2048)]
        public int diskCacheSize = 512;

        private void OnEnable()
        {
            InitDiskCache(memoryCacheSize, diskCache, diskCacheSize);
        }

        public void InitDiskCache(int memoryCacheSize, bool enableDiskCache, int diskCacheSize)
        {
            DownloadingCache.InitDiskCache(memoryCacheSize, enableDiskCache, diskCacheSize);
        }

        public void ClearDiskCache()
        {
            DownloadingCache.ClearDiskCache();
        }
    }
}
