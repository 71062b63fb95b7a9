/*
 * At start, loads one prefab from an asset bundle file on disk, instantiates a copy at the origin
 * and unloads the bundle while keeping the loaded objects. If the named asset is not listed in the
 * bundle, the first asset is tried instead. If still nothing is found, every asset name is logged.
 * An optional pass logs each texture used by the prefab's materials, with its size and the total
 * in megabytes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Menu;
using System.IO;

public class TestLoadAssetBoundle : MonoBehaviour
{
    /// <summary>
    /// Absolute file path read in Load; objectName is the asset looked up inside the bundle.
    /// </summary>
    [SerializeField] string bundlePath = "c://data//TestModel//ixmevio2019_windows.ab";
    [SerializeField] string objectName = "ixmevio2019";
    [SerializeField] bool dumpTextures = false;

    /// <summary>
    /// Used only inside Load. It is unloaded with false on both the failure and the success path,
    /// so objects already loaded keep their assets.
    /// </summary>
    AssetBundle assetBundle = null;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(Load());
    }

    IEnumerator Load()
    {
        AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(bundlePath);
        yield return request;
        assetBundle = request.assetBundle;

        GameObject obj;
        AssetBundleRequest loadRequest = assetBundle.LoadAssetAsync<GameObject>(objectName);
        yield return loadRequest;
        obj = loadRequest.asset as GameObject;

        if (null == obj)
        {
            string[] assetnames = assetBundle.GetAllAssetNames();
            // The fallback runs only when objectName is missing from the asset list. If the name
            // is listed but the load still returned null, nothing else is tried.
            if (-1 == System.Array.IndexOf(assetnames, objectName))
            {
                if (assetnames.Length > 0)
                {
                    // Bundle asset names are full paths, so the folder and the extension are
                    // stripped; "assets/models/chair.prefab" becomes "chair".
                    string objname = Path.GetFileNameWithoutExtension(assetnames[0]);
                    Debug.Log("Try to load asset using first object name: " + objname);
                    loadRequest = assetBundle.LoadAssetAsync<GameObject>(objname);
                    yield return loadRequest;
                    obj = loadRequest.asset as GameObject;
                }
            }
        }

        if (null == obj)
        {
            Debug.Log("Can not find object by name " + objectName);

            Debug.Log("Object names in assetbundle: ");
            foreach (string name in assetBundle.GetAllAssetNames())
            {
                Debug.Log(name);
            }

            assetBundle.Unload(false);
            yield break;
        }

        if (dumpTextures)
        {
            List<Texture> textures = new List<Texture>();
            GetAllTexturesOfObject(obj, textures);
            Debug.Log("Num Tetxures: " + textures.Count);

            int totalImageSize = 0;
            foreach (Texture texture in textures)
            {
                int imagesize = ModelViewingDevice.GetTextureSizeInBytes(texture);
                totalImageSize += imagesize;
                Debug.Log(texture.name + " w=" + texture.width
                        + " format=" + texture.graphicsFormat + " mipmaps=" + texture.mipmapCount + " size=" + imagesize
                    );
            }
            // Dividing the integer by 1024 twice truncates, so 3,500,000 bytes is logged as 3MB.
            Debug.Log("totalTextureSize=" + (totalImageSize / 1024 / 1024) + "MB");
        }

        // The source is deactivated while it is cloned, so the clone is created inactive and its
        // Awake and OnEnable wait until SetActive(true). The source's active state is restored
        // afterwards.
        obj.SetActive(false);
        GameObject newobj = Instantiate(obj, Vector3.zero, Quaternion.identity);
        obj.SetActive(true);
        newobj.SetActive(true);

        // keep loaded object and destroy loaded asset bundle
        assetBundle.Unload(false);

        
    }


    /// <summary>
    /// Collects the main, normal-map and metallic textures of every shared material on renderers
    /// under obj and appends them to textureList without duplicates.
    /// </summary>
    void GetAllTexturesOfObject(GameObject obj, List<Texture> textureList)
    {
        Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in renderers)
        {
            if (null != r)
            {
                // Reused for the three property checks. Only non-null textures not already in the
                // list are added, and Contains is a linear search.
                Texture texture = null;
                foreach (Material mat in r.sharedMaterials)
                {
                    // dump main texture
                    if (mat.HasProperty("_MainTex"))
                    {
                        texture = mat.GetTexture("_MainTex");
                        if (null != texture && !textureList.Contains(texture))
                            textureList.Add(texture);
                    }

                    // bump
                    if (mat.HasProperty("_BumpMap"))
                    {
                        texture = mat.GetTexture("_BumpMap");
                        if (null != texture && !textureList.Contains(texture))
                            textureList.Add(texture);
                    }

                    // metallic
                    if (mat.HasProperty("_MetallicGlossMap"))
                    {
                        texture = mat.GetTexture("_MetallicGlossMap");
                        if (null != texture && !textureList.Contains(texture))
                            textureList.Add(texture);
                    }
                }

            }
        }
    }

}
