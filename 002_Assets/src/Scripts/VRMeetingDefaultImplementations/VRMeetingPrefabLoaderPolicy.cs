/*
 * Loads and caches one settings asset per PrefabSourceType, using for each type the first matching
 * entry in the PrefabObjectInfo array given to the constructor. LoadPrefabSourceCoroutine fills
 * the cache either from Resources or from an Addressables AssetReference. GetPrefabAssets and
 * isLoaded read the cache, and UnloadPrefabSource releases an asset and drops its entry. The load
 * coroutine must have run to completion before GetPrefabAssets returns anything but null.
 */
namespace VRMeeting {
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using VRMeeting.CommonPrefabs;
    using VRMeeting.InMeetingPrefabs;
    using VRMeeting.InitPrefabs;
    using VRMeeting.LobbyPrefabs;
    using UnityEngine.ResourceManagement.AsyncOperations;
    using UnityEngine.AddressableAssets;

    public class VRMeetingPrefabLoaderPolicy {
        private PrefabObjectInfo[] prefabObjectInfo;
        /// <summary>
        /// Cache of loaded assets by source type. An entry is added only when a load finishes, so
        /// its presence is what isLoaded reports. Values are stored as object because Resources and
        /// Addressables return different types.
        /// </summary>
        private Dictionary<PrefabSourceType, object> loadedPrefabAssetPrefabLUT = new Dictionary<PrefabSourceType, object>();

        public VRMeetingPrefabLoaderPolicy(PrefabObjectInfo[] prefabObjectInfo) {
            this.prefabObjectInfo = prefabObjectInfo;
        }

        /// <summary>
        /// Returns null both for a type never loaded and for one whose load finished without
        /// finding an asset.
        /// </summary>
        public object GetPrefabAssets(PrefabSourceType type) {
            if (isLoaded(type)) {
                return loadedPrefabAssetPrefabLUT[type];
            } else {
                return null;
            }
            
        }

        public bool isLoaded(PrefabSourceType type) {
            return loadedPrefabAssetPrefabLUT.ContainsKey(type);
        }

        /// <summary>
        /// Casts the cached object to the settings class for its type before Resources.UnloadAsset.
        /// A type outside the four cases is removed without unloading. Removing the entry lets a
        /// later load fetch the asset again.
        /// </summary>
        public void UnloadPrefabSource(PrefabSourceType type) {
            if(loadedPrefabAssetPrefabLUT.ContainsKey(type)) {
                switch (type) {
                    case PrefabSourceType.InitPrefab:
                        Resources.UnloadAsset(loadedPrefabAssetPrefabLUT[type] as InitPrefabSettings);
                        break;
                    case PrefabSourceType.CommonPrefab:
                        Resources.UnloadAsset(loadedPrefabAssetPrefabLUT[type] as CommonPrefabSettings);
                        break;
                    case PrefabSourceType.LobbyPrefab:
                        Resources.UnloadAsset(loadedPrefabAssetPrefabLUT[type] as LobbyPrefabSettings);
                        break;
                    case PrefabSourceType.InMeetingPrefab:
                        Resources.UnloadAsset(loadedPrefabAssetPrefabLUT[type] as InMeetingPrefabSettings);
                        break;
                }
                loadedPrefabAssetPrefabLUT.Remove(type);
            }
        }

        public IEnumerator LoadPrefabSourceCoroutine(PrefabSourceType type) {
            // First() throws InvalidOperationException when the array has no entry of this type,
            // so every requested type needs an entry; with several entries the first one wins.
            PrefabObjectInfo loadingObject = prefabObjectInfo.Where(s => s.sourceType == type).First();

            if(loadingObject != null) {
                // A type already cached ends the coroutine at once, so a repeated load neither
                // re-fetches nor hits Dictionary.Add's duplicate-key exception.
                if(loadedPrefabAssetPrefabLUT.ContainsKey(type)) {
                    yield break;
                }

                if (loadingObject.loadingSetting == PrefabComponentLoading.FromResources) {
                    string loadingPath = loadingObject.prefabComponentsResourcePath; 
                    // InMeetingPrefab is loaded with blocking Resources.Load and cached in the
                    // same frame; the other types yield on LoadAsync and are cached a frame or
                    // more later.
                    if (type == PrefabSourceType.InMeetingPrefab) {
                        Object request = Resources.Load(loadingPath);
                        this.loadedPrefabAssetPrefabLUT.Add(type, request as Object);
                    } else {
                        ResourceRequest request = Resources.LoadAsync(loadingPath);
                        yield return request;
                        this.loadedPrefabAssetPrefabLUT.Add(type, request.asset);
                    }
                } else if (loadingObject.loadingSetting == PrefabComponentLoading.FromAddressableAssets) {
                    AssetReference request = loadingObject.prefabComponentAssets;
                    // Loads as object and caches operation.Result once the handle completes. If
                    // loadingSetting matches neither option, nothing is cached and isLoaded stays
                    // false.
                    AsyncOperationHandle<object> operation = request.LoadAssetAsync<object>();
                    yield return operation;

                    this.loadedPrefabAssetPrefabLUT.Add(type, operation.Result);
                }
            }
        }

    }
}
