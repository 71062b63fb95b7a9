// Stand-in of UnityEngine.AssetBundle: a bundle file is one prefab in the plain JSON prefab format (its main asset, named by its root).
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public partial class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public partial class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public partial class AssetBundle : Object
    {
        private GameObject m_Main;

        /// <summary>The bundle of the file, or null (with an error logged) when it is missing or no prefab JSON.</summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundleCreateRequest request = new AssetBundleCreateRequest();
            try
            {
                request.assetBundle = new AssetBundle { m_Main = PrefabLoader.LoadPrefab(path), name = Path.GetFileName(path) };
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is System.Text.Json.JsonException)
            {
                Debug.LogError("[AssetBundle] Failed to read data for the AssetBundle '" + path + "': " + e.Message);
            }
            request.Complete();
            return request;
        }

        public string[] GetAllAssetNames() => m_Main == null ? new string[0] : new[] { m_Main.name.ToLowerInvariant() };

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            bool found = m_Main != null && string.Equals(Path.GetFileNameWithoutExtension(name), m_Main.name, StringComparison.OrdinalIgnoreCase);
            AssetBundleRequest request = new AssetBundleRequest { asset = found ? (m_Main as T ?? m_Main.GetComponent<T>() as Object) : null };
            request.Complete();
            return request;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects && m_Main != null)
            {
                DestroyImmediate(m_Main);
            }
            m_Main = null;
        }
    }
}
