/*
 * Shares 3D models across a meeting room and shows them on every member's device. A model file
 * opened locally is saved to the room through a ModelBroadcaster and only enters sharedModels,
 * keyed by ID, once that save succeeds. Each play message then drives one SharedModel through
 * download, load and placement: ModelDownloader fetches the file or points at a model already in
 * the room with the same source, and ModelLoader builds the GameObject from an asset bundle,
 * TriLib or polygon streaming. OnLoadSuccess places the model, closes its loading board and clones
 * it for every record waiting on the same source, while unsharing puts models in ModelPool for
 * later reuse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonComponent;
using TriLibCore;
using UnityEngine;
using VRMeeting.Events.Memory;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.UI;
using VRMeeting.Events.PlacedObjects;
using VRMeeting.Gizmo3D;
using VRMeeting.PlacedObjects;
using VRMeeting.Session;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The room's shared 3D models. A model file opened here (Open3DModelFileEvent) is saved to the room's content and
    /// announced to everyone; each model the room plays (VRMeetingMultiplayerPlay3DModelEvent) is downloaded (or taken
    /// from the pool, a model of the same source or the disk cache), loaded (asset bundle, TriLib or polygon streaming)
    /// and placed, with a loading board over its place meanwhile.
    /// </summary>
    public partial class ModelViewingDevice : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy only if it still points at this object. The nested
        /// classes call back through it, so they work only while a device exists.
        /// </summary>
        public static ModelViewingDevice instance;

        internal const string hardDiskCacheLocalFolderName = "Models";
        internal const string nonOwnerModelLocalFolderName = "ModelsFromOthers";
        internal const string metaDataFileExtension = ".meta";

        /// <summary>
        /// Used only for files ending in ".ab"; every other downloaded file goes to TriLib or
        /// polygon streaming.
        /// </summary>
        [SerializeField]
        private AssetBundleTool.AssetBundleHelper assetBundleHelper;

        /// <summary>
        /// Records the room knows, keyed by the model ID. Records leave it when they are taken off,
        /// fail or are cancelled. The OnPlay3DModel guard relies on each ID appearing here at most
        /// once.
        /// </summary>
        private readonly Dictionary<int, SharedModel> sharedModels = new Dictionary<int, SharedModel>();
        /// <summary>
        /// Created lazily by the StreamController property below, so it exists only after the first
        /// polygon-streaming load.
        /// </summary>
        private StreamController streamController;

        /// <summary>
        /// Holds models that were unshared, so a later play of the same file can reuse the
        /// GameObject without downloading it again.
        /// </summary>
        internal ModelPool ModelPooling { get; } = new ModelPool();

        /// <summary>
        /// The model placed most recently. TakeOff clears it only when the model taken off is this
        /// one.
        /// </summary>
        public GameObject CurrentModel { get; private set; }

        /// <summary>A model with more faces than the device can show.</summary>
        public class TooManyPolygonsException : Exception
        {
            /// <summary>
            /// The face count goes into the message. OnOriginalObjectError maps this exception to
            /// "STRING_TooManyPolygons".
            /// </summary>
            public TooManyPolygonsException(int faceCount) : base("too many polygons: " + faceCount)
            {
            }
        }

        /// <summary>What is known of a shared model: its file and where it comes from, how it is placed, who controls it.</summary>
        [Serializable]
        internal class ModelMetadata
        {
            /// <summary>
            /// The fields are public so JsonUtility can serialize them. SaveMetaDataFile writes
            /// them to the ".meta" file beside a download, and IsHardDiskCacheFileUpToDate reads
            /// them back.
            /// </summary>
            public string fileName;
            public string underFolder;
            public string objectName;
            public bool isOriginalModel;
            public long lastWriteTimeStamp;
            public long createTimeStamp;
            public string ownerName;
            public string modelControlOwner;
            public ModelCoOwnerData modelCoOwnerData = new ModelCoOwnerData();
            public Vector3 modelInitPosition;
            public Quaternion modelInitRotation = Quaternion.identity;
            public Vector3 modelInitScale = Vector3.one;
            public bool isLocked;
            public bool isAutoRotating;
            public string downloadFileID;
            public string downloadURL;
            public bool isDownloadComplete;
            public FileOpUiEvents.PolygonServiceData polygonService;
            public string polygonStreamingUrl;
            public string sketchfabId;
            public string sketchfabMetadata;
            public FileType fileType;

            /// <summary>
            /// False when polygonService is null or has an empty fileUrl. OnPlay3DModel sets the
            /// service only when the play message has a streaming URL.
            /// </summary>
            public bool IsPolygonStreaming
            {
                get { return null != polygonService && !string.IsNullOrEmpty(polygonService.fileUrl); }
            }

            public bool IsSketchfabFile
            {
                get { return !string.IsNullOrEmpty(sketchfabId); }
            }
        }

        [Serializable]
        internal class ModelCoOwnerData
        {
            /// <summary>
            /// Replaced as a whole by each play message for a model that is already here.
            /// </summary>
            public string[] coOwnerIds;

            /// <summary>
            /// Null and an empty array both count as empty.
            /// </summary>
            public bool IsCoOwnerEmpty()
            {
                return null == coOwnerIds || 0 == coOwnerIds.Length;
            }
        }

        internal partial class SharedModel
        {
            /// <summary>
            /// Key into sharedModels. For a locally opened file it is known only once the save has
            /// succeeded.
            /// </summary>
            internal int ID;
            internal ModelMetadata metadata = new ModelMetadata();
            internal GameObject loadingBoard;
            internal GameObject model;
            internal ModelDownloader downloader;
            internal ModelLoader loader;

            /// <summary>
            /// Callers compare this state to decide which step comes next.
            /// FindAlivedSameSourceModel and the WaitForClone loops depend on it being kept
            /// current.
            /// </summary>
            public State CurrentState { get; set; }

            public bool ConfirmedToDownload { get; private set; }

            public bool ConfirmedToLoad { get; private set; }

            /// <summary>
            /// Null while no model is loaded, and also when the loaded model has no ModelControl.
            /// </summary>
            internal ModelControl ModelControlRef
            {
                get { return null != model ? model.GetComponent<ModelControl>() : null; }
            }

            /// <summary>
            /// Compares the control owner with the signed-in user's profile id, so
            /// SetDebugLocalPlayerID changes the result.
            /// </summary>
            public bool IsMine()
            {
                return metadata.modelControlOwner == VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            }

            /// <summary>
            /// The record waits for another record with the same source. OnLoadSuccess or
            /// OnPlay3DModel clones that model into it, and OnLoadError or OnDownloadError drops
            /// it.
            /// </summary>
            public void WaitForClone()
            {
                CurrentState = State.WaitForClone;
            }

            /// <summary>Asks the user whether to download a large model; yes downloads it, no cancels.</summary>
            public void WaitForUserConfirmDownload()
            {
                // The state is set before the dialog opens, so the record reads as waiting while
                // the question is shown.
                CurrentState = State.WaitForUserConfirmDownload;
                VRMeetingDialogManager.instance.OpenDialog("ModelFileSizeWarning", VRMeetingDialogManager.DialogPriority.Normal, VRMeetingDialogManager.DialogType.AltatroConfirm,
                    "STRING_MessageMenu_Title_Notice", "STRING_3DModelFileSizeWarning", "STRING_MessageMenu_Btn_OK", "STRING_BtnHint_Cancel", () =>
                    {
                        // The flag is set before the download restarts, presumably so the
                        // downloader does not ask the same question again.
                        ConfirmedToDownload = true;
                        downloader.StartDownload(instance.OnDownloadSuccess, instance.OnDownloadError);
                    }, downloader.Cancel);
            }

            /// <summary>Asks the user whether to show a heavy model; yes places it, no drops it.</summary>
            public void WaitForUserConfirmLoad(string stringKey)
            {
                // Only OK moves the record on. Until then the loaded object stays with the loader.
                CurrentState = State.WaitForUserConfirmLoad;
                VRMeetingDialogManager.instance.OpenDialog("ModelLoadWarning", VRMeetingDialogManager.DialogPriority.Normal, VRMeetingDialogManager.DialogType.AltatroConfirm,
                    "STRING_MessageMenu_Title_Notice", stringKey, "STRING_MessageMenu_Btn_OK", "STRING_BtnHint_Cancel", () =>
                    {
                        ConfirmedToLoad = true;
                        CurrentState = State.Loading;
                        // OK hands the object over through the loader's normal completion path,
                        // with ConfirmedToLoad now true.
                        loader.OnLoadObjectComplete();
                    }, () =>
                    {
                        // Cancel undoes everything the play started: the loader stops, the board
                        // goes, and the record leaves the room's list so a later play of this ID
                        // starts fresh.
                        loader.Abort();
                        Close3DLoadingUI();
                        instance.sharedModels.Remove(ID);
                    });
            }

            /// <summary>
            /// Does nothing once the board has been closed or was never made.
            /// </summary>
            public void ChangeProgress(float progress)
            {
                if (null != loadingBoard)
                {
                    loadingBoard.GetComponent<ModelLoadingBoardMenuController>().ChangeProgress(progress);
                }
            }

            /// <summary>
            /// Sets the field to null after destroying the board, so later calls such as
            /// ChangeProgress and a repeated close do nothing.
            /// </summary>
            public void Close3DLoadingUI()
            {
                if (null != loadingBoard)
                {
                    Destroy(loadingBoard);
                    loadingBoard = null;
                }
            }
        }

        internal partial class ModelBroadcaster
        {
            /// <summary>
            /// The record being saved. Its ID is used as the key in OnSaveSuccess.
            /// </summary>
            internal SharedModel sharedModel;
            /// <summary>
            /// The blob data that came with the Open3DModelFileEvent.
            /// </summary>
            private FileOpUiEvents.FileBlobInfoData blobData;
            private SaveSuccessDelegate onSaveSuccess;
            private SaveErrorDelegate onSaveError;

            internal ModelBroadcaster(SharedModel sharedModel, FileOpUiEvents.FileBlobInfoData blobData)
            {
                this.sharedModel = sharedModel;
                this.blobData = blobData;
            }
        }

        /// <summary>Models taken off (unshared), kept to be shown again when the same file is played.</summary>
        internal class ModelPool
        {
            /// <summary>
            /// Kept in the order they were added. GetFromPool takes the first entry that matches.
            /// </summary>
            private readonly List<SharedModel> pooled = new List<SharedModel>();

            internal void Add(SharedModel sharedModel)
            {
                // The model is hidden rather than destroyed, so reusing it later only needs
                // SetActive(true).
                sharedModel.model.SetActive(false);
                pooled.Add(sharedModel);
            }

            /// <summary>
            /// Returns false when no pooled model matches, leaving the caller to download. On a
            /// match it reuses only the GameObject and the file type; the pooled record is dropped
            /// and the new record's metadata is kept.
            /// </summary>
            internal bool GetFromPool(SharedModel sharedModel)
            {
                SharedModel found = pooled.FirstOrDefault(p => IsSameSource(p, sharedModel));
                if (null == found)
                {
                    return false;
                }
                pooled.Remove(found);
                found.model.SetActive(true);
                sharedModel.metadata.fileType = found.metadata.fileType;
                // OnLoadSuccess places the reused model at the new record's position, rotation and
                // scale, just like a fresh load.
                instance.OnLoadSuccess(found.model, sharedModel);
                return true;
            }
        }

        internal partial class ModelLoader
        {
            /// <summary>Loads an original model file (a model file or a zip of one) through TriLib.</summary>
            internal void LoadOriginalObject(LoadSuccessDelegate onLoadSuccess, LoadErrorDelegate onLoadError)
            {
                // The callbacks are stored here because TriLib reports back later through the
                // OnOriginalObject handlers below.
                OnLoadSuccess = onLoadSuccess;
                OnLoadError = onLoadError;
                sharedModel.CurrentState = SharedModel.State.Loading;
                // The ratio of 3 assumes a loaded model needs about three times its file size. For
                // example, a 40 MB file needs 120 MB, and a warning is raised if less is
                // available.
                ModelViewingDevice.instance.CheckOutOfMemoryBeforeLoadModel(workingPath, ratio: 3f);
                AssetLoaderOptions options = AssetLoader.CreateDefaultLoaderOptions();
                // Cameras and lights from the file are left out, so only the model's own objects
                // are placed in the room.
                options.ImportCameras = false;
                options.ImportLights = false;
                // Only the ".zip" extension, in any letter case, goes through the zip loader.
                // Every other extension goes straight to LoadModelFromFile.
                if (TriLibCore.Utils.FileUtils.GetFileExtension(workingPath, true).ToLowerInvariant() == ".zip")
                {
                    // The context is kept until one of the callbacks clears it. The third
                    // argument, CheckOriginalObject, runs on TriLib's onLoad, before
                    // OnOriginalObjectLoaded.
                    assetLoaderContext = AssetLoaderZip.LoadModelFromZipFile(workingPath, CheckOriginalObject, OnOriginalObjectLoaded, null, OnOriginalObjectError, null, options);
                }
                else
                {
                    assetLoaderContext = AssetLoader.LoadModelFromFile(workingPath, CheckOriginalObject, OnOriginalObjectLoaded, null, OnOriginalObjectError, null, options);
                }
            }

            private void CheckOriginalObject(AssetLoaderContext context)
            {
                // Counts triangles across every mesh, including inactive children, and treats a
                // missing mesh as zero. For example, a cube's 36 indices give 12 faces.
                int faceCount = context.RootGameObject.GetComponentsInChildren<MeshFilter>(true).Sum(f => null == f.sharedMesh ? 0 : f.sharedMesh.triangles.Length / 3);
                if (0 == faceCount)
                {
                    // A file that loads but has no triangles counts as having no model.
                    // OnOriginalObjectError turns this into "STRING_NoModel".
                    throw new ModelInteraction.LoadFailedException(ModelInteraction.LoadFailedException.Reason.noModel);
                }
                // The face limit applies only on mobile platforms, and only an Error result from
                // the limit check stops the load.
                if (IsMobilePlatform() && LimitationForMobile.Limitation.Error == LimitationForMobile.CheckFaceCount(faceCount))
                {
                    throw new TooManyPolygonsException(faceCount);
                }
            }

            private void OnOriginalObjectLoaded(AssetLoaderContext context)
            {
                // Cleared because the load is finished. The error callback clears it the same way.
                assetLoaderContext = null;
                // Maps the extension to a file type, for example ".glb" to Model_glTF. Any
                // extension not listed here becomes Model_Obj.
                switch (context.FileExtension)
                {
                    case ".fbx":
                        sharedModel.metadata.fileType = FileType.Model_Fbx;
                        break;
                    case ".gltf":
                    case ".glb":
                        sharedModel.metadata.fileType = FileType.Model_glTF;
                        break;
                    default:
                        sharedModel.metadata.fileType = FileType.Model_Obj;
                        break;
                }
                // Kept on the loader and handed to OnLoadSuccess, which takes over placing it.
                currentModel = context.RootGameObject;
                OnLoadSuccess(currentModel, sharedModel);
            }

            private void OnOriginalObjectError(IContextualizedError error)
            {
                assetLoaderContext = null;
                Exception e = error.GetInnerException();
                UnityEngine.Debug.LogError("[ModelLoader][OnOriginalObjectError] " + e);
                // A partly built model from a failed load is destroyed, so nothing is left behind
                // in the scene.
                if (error is ContextualizedError<AssetLoaderContext> contextualized && null != contextualized.ErrorContext.RootGameObject)
                {
                    Destroy(contextualized.ErrorContext.RootGameObject);
                }
                // Picks the message key from the inner exception. Stack overflow and index errors
                // are reported as a memory limit, and everything else not listed keeps
                // "STRING_LoadFailed".
                string stringKey = "STRING_LoadFailed";
                if (e is StackOverflowException || e is IndexOutOfRangeException)
                {
                    stringKey = "STRING_MemoryLimit";
                }
                else if (e is TooManyPolygonsException)
                {
                    stringKey = "STRING_TooManyPolygons";
                }
                else if (e is ModelInteraction.LoadFailedException)
                {
                    // A LoadFailedException gives the glTF compression key when that is its reason
                    // and "STRING_NoModel" for any other reason.
                    stringKey = ((ModelInteraction.LoadFailedException)e).reason == ModelInteraction.LoadFailedException.Reason.gltfNotSupportedCompression
                        ? "STRING_gltfNotSupportedCompression" : "STRING_NoModel";
                }
                // The state is set before OnLoadError runs, so anything checking the record during
                // error handling already sees LoadError.
                sharedModel.CurrentState = SharedModel.State.LoadError;
                OnLoadError(stringKey, sharedModel);
            }
        }

        private void Awake()
        {
            instance = this;
        }

        private void OnEnable()
        {
            // Each listener here has a matching StopListeningEvent in OnDisable. Add or remove
            // them in pairs so a disabled device gets no events.
            EventBus.StartListeningEvent<Open3DModelFileEvent>(OnOpen3DModelFile);
            EventBus.StartListeningEvent<VRMeetingMultiplayerPlay3DModelEvent>(OnPlay3DModel);
            EventBus.StartListeningEvent<VRMeetingMultiplayerUnShare3DModelEvent>(OnUnShare3DModel);
            EventBus.StartListeningEvent<RetrieveSharedModelPlacedInfosEvent>(OnRetrieveSharedModelPlacedInfos);
            EventBus.StartListeningEvent<RemoveSharedModelEvent>(OnRemoveSharedModel);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<Open3DModelFileEvent>(OnOpen3DModelFile);
            EventBus.StopListeningEvent<VRMeetingMultiplayerPlay3DModelEvent>(OnPlay3DModel);
            EventBus.StopListeningEvent<VRMeetingMultiplayerUnShare3DModelEvent>(OnUnShare3DModel);
            EventBus.StopListeningEvent<RetrieveSharedModelPlacedInfosEvent>(OnRetrieveSharedModelPlacedInfos);
            EventBus.StopListeningEvent<RemoveSharedModelEvent>(OnRemoveSharedModel);
        }

        private void OnDestroy()
        {
            // Only clears the reference if it still points at this object, so a newer device that
            // replaced it is not cut off.
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>Stands the debug tools' user in for the signed-in one.</summary>
        public static void SetDebugLocalPlayerID(string id)
        {
            // Writes straight into the profile, which changes IsMine and the owner recorded for
            // any later opened file.
            VRMeetingDataManager.instance.UsersData.Me.Profile.Id = id;
        }

        public static void SetDebugLocalPlayerName(string name)
        {
            VRMeetingDataManager.instance.UsersData.Me.Profile.Name = name;
        }

        private const string windowsAssetBundleSuffix = "_windows.ab";
        private const string androidAssetBundleSuffix = "_android.ab";

        /// <summary>An asset bundle's file name for this platform ("name_windows.ab" or "name_android.ab").</summary>
        internal static string GetProperFileID(string fileId)
        {
            // Appends the suffix for the running platform. For example, "chair" becomes
            // "chair_android.ab" on mobile and "chair_windows.ab" elsewhere.
            return fileId + (IsMobilePlatform() ? androidAssetBundleSuffix : windowsAssetBundleSuffix);
        }

        public static void RemoveAssetbundlePlatformSuffix(ref string fileName)
        {
            // Checks both suffixes, ignoring letter case, so a name from either platform is
            // trimmed. For example, "chair_Windows.ab" becomes "chair", while "chair.fbx" is left
            // as it is.
            foreach (string suffix in new[] { windowsAssetBundleSuffix, androidAssetBundleSuffix })
            {
                if (fileName.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
                {
                    fileName = fileName.Substring(0, fileName.Length - suffix.Length);
                }
            }
        }

        internal static bool IsMobilePlatform()
        {
            return Application.isMobilePlatform;
        }

        internal static string PathProcess(string path)
        {
            // Turns every backslash into a forward slash and leaves everything else unchanged.
            return path.Replace('\\', '/');
        }

        /// <summary>A texture's size in memory (four bytes a pixel).</summary>
        public static int GetTextureSizeInBytes(Texture texture)
        {
            // Counts four bytes per pixel and ignores mipmaps and compression. For example,
            // 1024×1024 gives 4,194,304. The int result can overflow for very large textures.
            return 4 * texture.width * texture.height;
        }

        internal static void GetAllTexturesOfObject(GameObject obj, List<Texture> textureList)
        {
            // Only these three shader properties are read, so textures bound under other names are
            // not collected.
            string[] properties = { "_MainTex", "_BumpMap", "_MetallicGlossMap" };
            // Includes inactive renderers and skips empty material slots.
            foreach (Material material in obj.GetComponentsInChildren<Renderer>(true).SelectMany(r => r.sharedMaterials).Where(m => null != m))
            {
                foreach (Texture texture in properties.Where(material.HasProperty).Select(material.GetTexture))
                {
                    // The list may already hold textures from earlier calls, and a texture shared
                    // by several materials is added only once.
                    if (null != texture && !textureList.Contains(texture))
                    {
                        textureList.Add(texture);
                    }
                }
            }
        }

        internal static void DumpTextures(List<Texture> textures)
        {
            foreach (Texture texture in textures)
            {
                Debug.Log("[ModelViewingDevice][DumpTextures] " + texture.name + " " + texture.width + "x" + texture.height + " size=" + GetTextureSizeInBytes(texture));
            }
        }

        private static bool IsSameSource(SharedModel a, SharedModel b)
        {
            // Two records count as the same source only when the file ID, the URL and the
            // last-write time stamp are all equal. A newer upload of the same file therefore
            // counts as a different source.
            return a.metadata.downloadFileID == b.metadata.downloadFileID && a.metadata.downloadURL == b.metadata.downloadURL
                && a.metadata.lastWriteTimeStamp == b.metadata.lastWriteTimeStamp;
        }

        /// <summary>Another model of the room from the same file that is being downloaded or loaded, or is shown.</summary>
        internal SharedModel FindAlivedSameSourceModel(SharedModel sharedModel)
        {
            // Closed, WaitForClone and error states are left out, so a model can only be cloned
            // from, or made to wait on, a record that is still live.
            SharedModel.State[] alive = { SharedModel.State.Downloading, SharedModel.State.Downloaded, SharedModel.State.WaitForLoad, SharedModel.State.Loading,
                SharedModel.State.Loaded, SharedModel.State.Using };
            return sharedModels.Values.FirstOrDefault(m => m != sharedModel && alive.Contains(m.CurrentState) && IsSameSource(m, sharedModel));
        }

        /// <summary>True when the file's metadata says its download completed from the same version of the file.</summary>
        internal bool IsHardDiskCacheFileUpToDate(long lastWriteTimeStamp, string path)
        {
            // The metadata sits beside the file under the same name plus ".meta". For example,
            // "model.glb" has "model.glb.meta".
            string metaDataPath = path + metaDataFileExtension;
            if (!File.Exists(metaDataPath))
            {
                return false;
            }
            ModelMetadata saved = JsonUtility.FromJson<ModelMetadata>(File.ReadAllText(metaDataPath));
            // A download that stopped partway was saved with isDownloadComplete false, so it fails
            // this check even when its time stamp matches.
            return saved.isDownloadComplete && saved.lastWriteTimeStamp == lastWriteTimeStamp;
        }

        internal void SaveMetaDataFile(string path, ModelMetadata metadata, bool isDownloadComplete)
        {
            // Changes the passed metadata itself, so the caller's record carries the flag too, not
            // just the file.
            metadata.isDownloadComplete = isDownloadComplete;
            File.WriteAllText(path + metaDataFileExtension, JsonUtility.ToJson(metadata));
        }

        /// <summary>Frees what it can, and says so, when loading the file (its size times the ratio) would not fit in the memory left.</summary>
        internal void CheckOutOfMemoryBeforeLoadModel(string path, float ratio)
        {
            // Example: a 10 MB file with ratio 3 needs 30 MB. The warning fires only when that is
            // more than the GC's available memory minus what it already holds.
            long needed = (long)(new FileInfo(path).Length * ratio);
            long available = GC.GetGCMemoryInfo().TotalAvailableMemoryBytes - GC.GetTotalMemory(false);
            if (needed > available)
            {
                Debug.LogWarning("[ModelViewingDevice][CheckOutOfMemoryBeforeLoadModel] " + needed + " bytes needed, " + available + " available");
                EventBus.TriggerEvent(new LowMemoryStatusEvent());
                // The event and the collection only try to free memory; the load goes ahead either
                // way.
                GC.Collect();
            }
        }

        /// <summary>
        /// Takes a shown model off the room: it is kept in the pool, its record goes from the room's content and the members
        /// take their copies off once it is gone (asked immediately, the members are told at once, with the request).
        /// </summary>
        public void UnShareModel(GameObject model, bool immediatelyRequest)
        {
            // Looks the record up by its GameObject. A model that is not in the room's list, such
            // as a pooled one, is ignored.
            SharedModel sharedModel = sharedModels.Values.FirstOrDefault(m => m.model == model);
            if (null == sharedModel)
            {
                return;
            }
            Debug.Log("[ModelViewingDevice][UnShareModel] id " + sharedModel.ID + " immediately " + immediatelyRequest);
            // The model is taken off locally before the server request, so it disappears here even
            // if the request fails.
            TakeOff(sharedModel);
            UpdateOrRemoveContentRoomModelInput input = new UpdateOrRemoveContentRoomModelInput();
            input.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
            input.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            input.id = sharedModel.ID;
            // Ignores the string it is given, so it can serve both as the web success callback and
            // as a direct call with null.
            CallbackDefs.StringDelegate tellMembers = (string inStr) => VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.SendUnShare3DModelMessage(input.id, immediatelyRequest);
            // When the request is not immediate, members are told only after the server has
            // removed the record. When it is immediate, no success callback is passed and members
            // are told right away below.
            new VrMeetingWebServiceHelper().RemoveContentRoomMultipleModelDataRequest(input, immediatelyRequest ? null : tellMembers,
                (string err) => Debug.LogError("[ModelViewingDevice][UnShareModel] " + err));
            if (immediatelyRequest)
            {
                tellMembers(null);
            }
        }

        private void TakeOff(SharedModel sharedModel)
        {
            // The record leaves the list before it is pooled. Being Closed, it is no longer found
            // by FindAlivedSameSourceModel or the unshare lookups.
            sharedModels.Remove(sharedModel.ID);
            sharedModel.CurrentState = SharedModel.State.Closed;
            ModelPooling.Add(sharedModel);
            if (CurrentModel == sharedModel.model)
            {
                CurrentModel = null;
            }
        }

        /// <summary>A member took a model off the room: the copy shown here goes to the pool too.</summary>
        private void OnUnShare3DModel(VRMeetingMultiplayerUnShare3DModelEvent theEvent)
        {
            // Only a model in use is taken off. A record that is still downloading or loading
            // stays in the list.
            SharedModel sharedModel = sharedModels.Values.FirstOrDefault(m => m.ID == theEvent.id && SharedModel.State.Using == m.CurrentState);
            if (null != sharedModel)
            {
                TakeOff(sharedModel);
            }
        }

        /// <summary>The models shown in the room, for the placed-objects panel (by file name).</summary>
        private void OnRetrieveSharedModelPlacedInfos(RetrieveSharedModelPlacedInfosEvent theEvent)
        {
            // Only models in use are listed, each under its file name and GameObject.
            List<PlacedObjectInfo> infos = sharedModels.Values.Where(m => SharedModel.State.Using == m.CurrentState)
                .Select(m => (PlacedObjectInfo)new SharedModelPlacedInfo(m.metadata.fileName, m.model)).ToList();
            EventBus.TriggerEvent(new ReturnSharedModelPlacedInfosEvent(infos));
        }

        private void OnRemoveSharedModel(RemoveSharedModelEvent theEvent)
        {
            UnShareModel(theEvent.model, true);
        }

        private GameObject CreateLoadingBoard(Vector3 position)
        {
            // The board is placed on the floor under the model's position and shows progress until
            // Close3DLoadingUI destroys it.
            GameObject board = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.TBDPrefabsCategory.modelLoadingMenuPrefab);
            board.GetComponent<ModelLoadingBoardMenuController>().SetFloorPosition(position);
            return board;
        }

        private void OnOpen3DModelFile(Open3DModelFileEvent theEvent)
        {
            Debug.Log("[ModelViewingDevice][OnOpen3DModelFile] " + theEvent.underFolder + theEvent.filename);
            SharedModel sharedModel = new SharedModel();
            string fileName = theEvent.filename;
            // Must come before the suffix is removed. For example, "car_windows.ab" is marked as
            // not original and then becomes "car", which would no longer end in ".ab".
            sharedModel.metadata.isOriginalModel = !fileName.EndsWith(".ab", StringComparison.OrdinalIgnoreCase);
            RemoveAssetbundlePlatformSuffix(ref fileName);
            sharedModel.metadata.fileName = fileName;
            sharedModel.metadata.underFolder = theEvent.underFolder;
            sharedModel.metadata.objectName = string.Empty;
            sharedModel.metadata.modelInitPosition = theEvent.position;
            sharedModel.metadata.lastWriteTimeStamp = theEvent.lastWriteTimeStamp;
            sharedModel.metadata.modelControlOwner = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            // Reuses a board the event already brought; otherwise a new one is made at the model's
            // position.
            sharedModel.loadingBoard = null != theEvent.modelLoadBoard ? theEvent.modelLoadBoard : CreateLoadingBoard(theEvent.position);
            // The record is not yet in sharedModels, so play messages cannot find it until
            // OnSaveSuccess adds it.
            sharedModel.CurrentState = SharedModel.State.WaitForSave;
            new ModelBroadcaster(sharedModel, theEvent.blobData).StartSaveModelState(OnSaveSuccess, OnSaveError);
        }

        private void OnSaveSuccess(SharedModel sharedModel)
        {
            Debug.Log("[ModelViewingDevice][OnSaveSuccess] id " + sharedModel.ID);
            // The indexer overwrites any record already under this ID instead of throwing.
            sharedModels[sharedModel.ID] = sharedModel;
        }

        private void OnSaveError(string msg, SharedModel sharedModel)
        {
            // The record was never added to the list, so closing the board and reporting the error
            // is all there is to clean up.
            sharedModel.Close3DLoadingUI();
            EventBus.TriggerEvent(new FileRequestErrorEvent(msg));
        }

        private void OnPlay3DModel(VRMeetingMultiplayerPlay3DModelEvent theEvent)
        {
            SharedModel sharedModel;
            // A record found in any state other than Saved is left as it is, apart from its
            // co-owners. A record in Saved state, the sender's own saved file, carries on and is
            // downloaded like a new one.
            if (sharedModels.TryGetValue(theEvent.id, out sharedModel) && SharedModel.State.Saved != sharedModel.CurrentState)
            {
                // a model that is here already: its data may have changed
                sharedModel.metadata.modelCoOwnerData.coOwnerIds = theEvent.coOwnerIds;
                return;
            }
            // If TryGetValue failed, sharedModel is null here. The new record is added to the list
            // before the download starts, so the callbacks can find it and remove it again.
            if (null == sharedModel)
            {
                sharedModel = new SharedModel();
                sharedModel.ID = theEvent.id;
                sharedModel.loadingBoard = CreateLoadingBoard(theEvent.position);
                sharedModels[theEvent.id] = sharedModel;
            }
            Debug.Log("[ModelViewingDevice][OnPlay3DModel] id " + theEvent.id + " " + theEvent.fileId + " by " + theEvent.ownerName);
            sharedModel.metadata.lastWriteTimeStamp = theEvent.lastWriteTimeStamp;
            if (!string.IsNullOrEmpty(theEvent.polygonStreamingUrl))
            {
                // The service is set only for a non-empty URL. This choice decides which branch
                // OnDownloadSuccess takes.
                sharedModel.metadata.polygonService = new FileOpUiEvents.PolygonServiceData { fileUrl = theEvent.polygonStreamingUrl };
            }
            sharedModel.loadingBoard.GetComponent<ModelLoadingBoardMenuController>().SetRequestByName(theEvent.ownerName);
            // A new downloader is made for every play, replacing any earlier one on the record.
            sharedModel.downloader = new ModelDownloader(sharedModel, theEvent, theEvent.ownerName);
            sharedModel.downloader.StartDownload(OnDownloadSuccess, OnDownloadError);
            // The downloader may have put the record into WaitForClone behind a record with the
            // same source. If that one is already in use, it is cloned right away, since no later
            // OnLoadSuccess will come for it.
            if (SharedModel.State.WaitForClone == sharedModel.CurrentState && SharedModel.State.Using == sharedModel.downloader.sameSource.CurrentState)
            {
                CloneFrom(sharedModel.downloader.sameSource, sharedModel);
            }
        }

        private void CloneFrom(SharedModel source, SharedModel waiting)
        {
            waiting.metadata.fileType = source.metadata.fileType;
            // The clone goes through OnLoadSuccess, which places it using the waiting record's own
            // metadata.
            OnLoadSuccess(Instantiate(source.model), waiting);
        }

        private void OnDownloadSuccess(byte[] inData, string inLandingPath, SharedModel sharedModel)
        {
            Debug.Log("[ModelViewingDevice][OnDownloadSuccess] id " + sharedModel.ID + " " + inLandingPath);
            sharedModel.loader = new ModelLoader(inLandingPath, sharedModel);
            if (sharedModel.metadata.IsPolygonStreaming)
            {
                Debug.Log("[ModelViewingDevice][OnDownloadSuccess][PolygonStreaming] get streaming url");
                // For polygon streaming, the downloaded file is a JSON reply holding the streaming
                // URL, not the model itself. No metadata file is written in this branch.
                PolygonStreamingResp resp = JsonUtility.FromJson<PolygonStreamingResp>(File.ReadAllText(inLandingPath));
                sharedModel.metadata.polygonStreamingUrl = resp.data.downloadUrl;
                sharedModel.CurrentState = SharedModel.State.Loading;
                sharedModel.loader.LoadPolygonStreamingObject(StreamController, OnLoadSuccess, OnLoadError);
                return;
            }
            // The metadata is written before the load, so the file on disk counts as complete and
            // up to date even if the load then fails.
            SaveMetaDataFile(inLandingPath, sharedModel.metadata, true);
            // Files ending in ".ab" go to the asset bundle loader. Any other file goes to TriLib,
            // which checks memory first.
            if (inLandingPath.EndsWith(".ab", StringComparison.OrdinalIgnoreCase))
            {
                sharedModel.loader.LoadObject(assetBundleHelper, OnLoadSuccess, OnLoadError);
            }
            else
            {
                sharedModel.loader.LoadOriginalObject(OnLoadSuccess, OnLoadError);
            }
        }

        private StreamController StreamController
        {
            get
            {
                if (null == streamController)
                {
                    // Created once, as a child of this object, when it is first needed.
                    streamController = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.TBDPrefabsCategory.streamControllerPrefab, transform).GetComponent<StreamController>();
                }
                return streamController;
            }
        }

        private void OnDownloadError(string msg, bool askRetryDownload, SharedModel sharedModel)
        {
            sharedModel.Close3DLoadingUI();
            sharedModels.Remove(sharedModel.ID);
            EventBus.TriggerEvent(new FileRequestErrorEvent(msg));

            // ToList takes a snapshot first, because removing entries from the dictionary while
            // enumerating it would throw. Records waiting to be cloned from the failed one are
            // dropped without a message of their own.
            foreach (SharedModel waiting in sharedModels.Values.Where(m => SharedModel.State.WaitForClone == m.CurrentState && m.downloader.sameSource == sharedModel).ToList())
            {
                waiting.Close3DLoadingUI();
                sharedModels.Remove(waiting.ID);
            }
        }

        private void OnLoadSuccess(GameObject rawModel, SharedModel sharedModel)
        {
            Debug.Log("[ModelViewingDevice][OnLoadSuccess] id " + sharedModel.ID + " " + rawModel.name);
            sharedModel.CurrentState = SharedModel.State.Loaded;
            sharedModel.model = rawModel;
            // The model is placed at the record's saved position and rotation before ModelControl
            // and the scale are applied.
            rawModel.transform.position = sharedModel.metadata.modelInitPosition;
            rawModel.transform.rotation = sharedModel.metadata.modelInitRotation;
            if (null == rawModel.GetComponent<ModelControl>())
            {
                rawModel.AddComponent<ModelControl>();
            }
            // ModelControl gets a reference to the same metadata object, so later changes through
            // either one are seen by both.
            rawModel.GetComponent<ModelControl>().metadata = sharedModel.metadata;
            sharedModel.SetInitScale(sharedModel.metadata.modelInitScale);
            sharedModel.Close3DLoadingUI();
            sharedModel.CurrentState = SharedModel.State.Using;
            // Clones made in the loop below also pass through here, so after it runs CurrentModel
            // is the last clone.
            CurrentModel = rawModel;
            EventBus.TriggerEvent(new OpenFileCompleteEvent(sharedModel.metadata.fileType));
            if (sharedModel.IsMine())
            {
                // the owner's tablet opens the model menu on it
                EventBus.TriggerEvent(new OpenModelMenuEvent(sharedModel.metadata.modelControlOwner, sharedModel.metadata.isOriginalModel, 1f, rawModel, sharedModel.metadata.fileType));
            }

            // Every record waiting on this source gets its own instance of the model. The snapshot
            // keeps the loop from seeing changes made while it runs.
            foreach (SharedModel waiting in sharedModels.Values.Where(m => SharedModel.State.WaitForClone == m.CurrentState && m.downloader.sameSource == sharedModel).ToList())
            {
                CloneFrom(sharedModel, waiting);
            }
        }

        private void OnLoadError(string stringKey, SharedModel sharedModel)
        {
            Debug.LogError("[ModelViewingDevice][OnLoadError] id " + sharedModel.ID + " " + stringKey);
            sharedModel.Close3DLoadingUI();
            // Only called after a loader has run, because every error reaching here comes from a
            // ModelLoader.
            sharedModel.loader.DeleteTempFile();
            sharedModels.Remove(sharedModel.ID);
            EventBus.TriggerEvent(new FileRequestErrorEvent(stringKey));

            // Records waiting to clone this model can no longer be served, so their boards are
            // closed and they leave the list too.
            foreach (SharedModel waiting in sharedModels.Values.Where(m => SharedModel.State.WaitForClone == m.CurrentState && m.downloader.sameSource == sharedModel).ToList())
            {
                waiting.Close3DLoadingUI();
                sharedModels.Remove(waiting.ID);
            }
        }
    }
}
