/*
 * Loads a 3D model from a local file through TriLib at start, working on a temporary copy of the
 * file. Start copies the model to a file named temp with the same extension, and the loader is
 * chosen by that extension: the zip loader or the plain file loader. On success the copy is
 * deleted and a collection that compacts the large object heap is forced. On failure the exception
 * type is logged and the copy's deletion is retried until it succeeds.
 */
using CommonComponent;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime;
using UnityEngine;
using UnityEngine.Networking;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.Events;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.Streaming;
using TriLibCore;
using TriLibCore.Mappers;


public class TestLoadLocalModel : MonoBehaviour
{
    /// <summary>
    /// Must end with a separator, because paths are built by plain string concatenation.
    /// </summary>
    [SerializeField] string path = "D:/data/Sync3DModel/TestModels/cat/";
    [SerializeField] string modelname = "cat.zip";

    /// <summary>
    /// Base name of the working copy; with modelname "cat.zip" the copy is path + "temp.zip".
    /// </summary>
    string tempname = "temp";

    [SerializeField]
    private MaterialMapper materialMapper;

    private string workingPath;
    private AssetLoaderContext assetLoaderContext;


    // Start is called before the first frame update
    void Start()
    {
        // Only the text after the last dot is kept. A name without a dot uses the whole name, so
        // "model" gives "temp.model".
        string[] value = modelname.Split('.');

        string temppath = path + tempname + "." + value[value.Length-1];
        string targetpath = path + modelname;

        // A copy left from an earlier run is removed first, because File.Copy without overwrite
        // throws if the target exists.
        if (File.Exists(temppath))
        {
            File.Delete(temppath);
        }

        File.Copy(targetpath, temppath);
        OnOriginalWrDownloadComplete(temppath);
    }

    /// <summary>
    /// CompactOnce applies to the next blocking collection only and then resets, so the GC.Collect
    /// right after it does the compaction.
    /// </summary>
    private void GCwithLOH()
    {
        // Free the objects on large object heap and threads memory cache.
        GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
        GC.Collect();
    }

    private string PathProcess(string p_path)
    {
        // Only backslashes are converted; forward slashes are left as they are.
        return p_path.Replace('\\', '/');
    }

    private void OnOriginalWrDownloadComplete(string inLandingPath)
    {
        // DeleteTempFile later deletes whatever file this field names.
        this.workingPath = PathProcess(inLandingPath);

        string fileName = Path.GetFileName(this.workingPath);
        Debug.Log("OnDownloadOriginalFileLadingComplete filepath: " + this.workingPath);
        var assetLoaderOptions = AssetLoader.CreateDefaultLoaderOptions();
        assetLoaderOptions.ImportCameras = false;
        assetLoaderOptions.ImportLights = false;
        assetLoaderOptions.AddAssetUnloader = true;
        assetLoaderOptions.AutomaticallyPlayLegacyAnimations = true;
        assetLoaderOptions.AlphaMaterialMode = TriLibCore.General.AlphaMaterialMode.None;
        if (materialMapper != null)
        {
            // Only the first mapper slot of the default options is replaced.
            assetLoaderOptions.MaterialMappers[0] = materialMapper;
        }
        assetLoaderOptions.DiscardUnusedTextures = true;
        assetLoaderOptions.ForceGCCollectionWhileLoading = false;


        // The extension is compared in lower case, so ".ZIP" also goes to the zip loader.
        if (TriLibCore.Utils.FileUtils.GetFileExtension(this.workingPath, true).ToLowerInvariant() == ".zip")
        {
            this.assetLoaderContext = AssetLoaderZip.LoadModelFromZipFile(
                this.workingPath,
                null,
                (assetLoaderContext) =>
                {
                    // Passed as TriLib's materials-loaded callback, so the temporary file is
                    // deleted only after materials and textures have been read.
                    OnObjectLoadedHandle(assetLoaderContext, workingPath, fileName);
                    GCwithLOH();
                },
                null,
                OnError,
                null,
                assetLoaderOptions
                );
        }
        else
        {
            this.assetLoaderContext = AssetLoader.LoadModelFromFile(
                                            this.workingPath,
                                            null,
                                            (assetLoaderContext) =>
                                            {
                                                OnObjectLoadedHandle(assetLoaderContext, workingPath, fileName);
                                                GCwithLOH();
                                            },
                                            null,
                                            OnError,
                                            null,
                                            assetLoaderOptions
                );
        }
    }

    private void OnObjectLoadedHandle(AssetLoaderContext assetLoaderContext, string workingPath, string fileName)
    {
        Debug.Log("[OnObjectLoadedHandle]");

        // The return value is ignored here. The retry loop is used only on the error path.
        DeleteTempFile();
    }

    private void OnError(IContextualizedError obj)
    {
        Debug.LogError(string.Format("An error occurred while loading your Model: {0}", obj.GetInnerException()));

        var exception = obj.GetInnerException();
        ErrorHandle(exception);
    }

    /// <summary>
    /// Maps the exception type to a log line. Only a load-failed exception also sets a localization
    /// key: the unsupported glTF compression reason gives "STRING_gltfNotSupportedCompression", any
    /// other reason gives "STRING_NoModel", and every other exception type leaves the key empty.
    /// </summary>
    private void ErrorHandle(Exception e)
    {
        string message = string.Empty;
        if (e is StackOverflowException)
        {
            Debug.LogError("[OnDownloadOriginalFileLadingComplete] memory limit " + e);
        }
        else if (e is IndexOutOfRangeException)
        {
            Debug.LogError("[OnDownloadOriginalFileLadingComplete] large texture " + e);
        }
        else if (e is MissingFieldException)
        {
            Debug.LogError("[OnDownloadOriginalFileLadingComplete] uncompress zip failed " + e);
        }
        else if (e is ModelViewingDevice.TooManyPolygonsException)
        {
            Debug.LogError("[OnDownloadOriginalFileLadingComplete] too many polygons " + e);
        }
        else if (e is ModelInteraction.LoadFailedException)
        {
            Debug.LogError("[OnDownloadOriginalFileLadingComplete] load model failed " + e);
            if (((ModelInteraction.LoadFailedException)e).reason == ModelInteraction.LoadFailedException.Reason.gltfNotSupportedCompression)
            {
                message = "STRING_gltfNotSupportedCompression";
            }
            else
            {
                message = "STRING_NoModel";
            }
        }
        else
        {
            Debug.LogError("[OnDownloadOriginalFileLadingComplete] object null or zip broken " + e);
        }

        // Runs as a coroutine so that deleting a file that is still locked can be retried over
        // later frames.
        StartCoroutine(LoadErrorCoroutine(message));
    }

    IEnumerator LoadErrorCoroutine(string stringKey)
    {
        // Tries every 0.1 seconds. An exception from a file still in use is logged with the
        // attempt count, and the loop continues until DeleteTempFile returns true.
        int tryDeleteFileCount = 0;
        bool isDeleted = false;
        while (!isDeleted)
        {
            try
            {
                isDeleted = DeleteTempFile();
            }
            catch (Exception e)
            {
                Debug.Log("[TestLoadLocalModel] " + e.Message + " tryDeleteFileCount: " + tryDeleteFileCount);
                tryDeleteFileCount++;
            }

            yield return new WaitForSeconds(0.1f);
        }

        Debug.Log("OnLoadError " + stringKey);
    }


    /// <summary>
    /// Returns true once workingPath is set, whether or not the file still existed. It returns
    /// false only when no path has been recorded.
    /// </summary>
    internal bool DeleteTempFile()
    {
        if (!string.IsNullOrEmpty(this.workingPath))
        {
            if (File.Exists(this.workingPath))
            {
                Debug.Log("[TestLoadLocalModel][DeleteTempFile] file: " + this.workingPath);
                File.Delete(this.workingPath);
            }
            return true;
        }
        return false;
    }
}
