/*
 * Loads an asset bundle from a file in a coroutine, picks one GameObject asset, and reports it
 * with its triangle count through a callback called once on each path. The given object name is
 * used only when the bundle's name list contains its lower-case form. Otherwise the first asset's
 * file name without extension is loaded. Unloading the bundle with false keeps the loaded object
 * usable after the bundle is freed.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace AssetBundleTool
{
    /// <summary>
    /// Loads a model's asset bundle: the object of the given name (else the bundle's first), and counts its faces.
    /// </summary>
    public class AssetBundleHelper : MonoBehaviour
    {
        public void LoadBundle(string path, string underFolder, string objectName, bool onlyAddMyShaderToMaterials, Action<ABLoadCompleteStatus> onLoadComplete)
        {
            StartCoroutine(Load(path, objectName, onLoadComplete));
        }

        private IEnumerator Load(string path, string objectName, Action<ABLoadCompleteStatus> onLoadComplete)
        {
            ABLoadCompleteStatus status = new ABLoadCompleteStatus();
            AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(path);
            yield return request;
            AssetBundle bundle = request.assetBundle;
            if (null == bundle)
            {
                Debug.LogError("[AssetBundleHelper][Load] no asset bundle in " + path);
                onLoadComplete(status);
                yield break;
            }

            string[] assetNames = bundle.GetAllAssetNames();
            // The name matches only if it equals a whole entry of the list once lower-cased.
            // Otherwise the first entry's file name is used, so "assets/a/chair.prefab" gives
            // "chair". With an empty list, objectName is used as given.
            string name = (string.IsNullOrEmpty(objectName) || -1 == Array.IndexOf(assetNames, objectName.ToLowerInvariant())) && assetNames.Length > 0
                ? Path.GetFileNameWithoutExtension(assetNames[0]) : objectName;
            AssetBundleRequest loadRequest = bundle.LoadAssetAsync<GameObject>(name);
            yield return loadRequest;
            GameObject obj = loadRequest.asset as GameObject;
            if (null != obj)
            {
                status.isSuccess = true;
                status.assetGameObjectObject = obj;
                status.assetBundleMainObjectName = obj.name;
                foreach (MeshFilter filter in obj.GetComponentsInChildren<MeshFilter>(true))
                {
                    // triangles holds three indices per triangle, so 36 indices count as 12 faces.
                    // Filters without a mesh add 0, and inactive children are counted too.
                    status.faceCount += null == filter.sharedMesh ? 0 : filter.sharedMesh.triangles.Length / 3;
                }
            }
            // keep the loaded object, free the bundle
            bundle.Unload(false);
            onLoadComplete(status);
        }
    }
}
