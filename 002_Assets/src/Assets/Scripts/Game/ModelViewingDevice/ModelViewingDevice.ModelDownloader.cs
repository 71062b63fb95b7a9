/*
 * Brings a shared 3D model's file from a multiplayer play event to a local path (ModelDownloader)
 * and then turns that file into a scene object (ModelLoader). It also declares serializable
 * classes shaped like a polygon-streaming service reply. StartDownload copies the event into
 * sharedModel.metadata and confines the landing path to a per-role folder. It then takes one of
 * three routes: a polygon-streaming URL, the Sketchfab manager, or a regular file. A regular file
 * is served from the model pool, a same-source clone, an up-to-date disk copy, the sync web server
 * or a blob URL. Every route reports through the success and error delegates that the caller
 * passes in, and writes sharedModel.CurrentState, which the asynchronous callbacks read again to
 * drop work after a cancel or abort.
 */
namespace VRMeeting.Menu
{
    using System.IO;
    using UnityEngine;
    public partial class ModelViewingDevice : MonoBehaviour
    {
        /// <summary>
        /// Marked serializable so Unity's serializers can fill its public fields by name; this is
        /// the outer reply, with the payload, a numeric error code and a version string.
        /// </summary>
        [System.Serializable]
        internal class PolygonStreamingResp
        {
            public PolygonStreamingData data;
            public long error;
            public string version;
        }

        /// <summary>
        /// Payload of a polygon-streaming reply: id, status, download URL, file size, triangle
        /// count, and create and update times held as long values.
        /// </summary>
        [System.Serializable]
        internal class PolygonStreamingData
        {
            public long createTime;
            public string downloadUrl;
            public long fileSize;
            public string id;
            public string status;
            public long triangleCount;
            public long updateTime;
        }

        //for ModelDownloader
        internal class ModelDownloader
        {
            /// <summary>
            /// The model this downloader works for; every state change, progress update and
            /// delegate call below targets it.
            /// </summary>
            internal SharedModel sharedModel;
            /// <summary>
            /// Source of all metadata, file ids and URLs; StartDownload reads it in its first
            /// statement, so it has to be non-null by then.
            /// </summary>
            VRMeeting.Events.Multiplayer.VRMeetingMultiplayerPlay3DModelEvent playEvent = null;
            string requestBy = string.Empty;
            /// <summary>
            /// Set only on the regular-file route when an existing model with the same source is
            /// found; the model then waits for a clone instead of downloading.
            /// </summary>
            internal SharedModel sameSource;
            /// <summary>
            /// Validated landing path, assigned only after the folder check in StartDownload
            /// succeeds; the Sketchfab completion lambda and Cancel both read it later.
            /// </summary>
            string workingPath;
            DownloadSuccessDelegate OnDownloadSuccess = null;
            DownloadErrorDelegate OnDownloadError = null;
            /// <summary>
            /// Handle of the running web-helper download, so Cancel can stop it; the Sketchfab
            /// route never sets it, and completion or cancel resets it to null.
            /// </summary>
            Coroutine currentDownloadingCoroutine = null;

            /// <summary>
            /// Only stores its arguments; no download starts until StartDownload is called.
            /// </summary>
            internal ModelDownloader(SharedModel sharedModel, VRMeeting.Events.Multiplayer.VRMeetingMultiplayerPlay3DModelEvent playEvent , string requestBy)
            {
                this.sharedModel = sharedModel;
                this.playEvent = playEvent;
                this.requestBy = requestBy;
            }

            /// <summary>
            /// Stores the delegates first so that every later exit, including the early path-check
            /// failure, can report through them.
            /// </summary>
            internal void StartDownload(DownloadSuccessDelegate onDownloadSuccess, DownloadErrorDelegate onDownloadError)
            {
                UnityEngine.Debug.Log("[ModelDownloader][StartDownload][Enter] file id " + playEvent.id.ToString() + "playEvent.scale: " + playEvent.scale.ToString() + "playEvent.createTimeStamp: " + playEvent.createTimeStamp.ToString());
                OnDownloadSuccess = onDownloadSuccess;
                OnDownloadError = onDownloadError;
                // Set before any route is chosen; Cancel later overwrites it with CancelDownload,
                // and the blob-URL length callback checks for that value.
                sharedModel.CurrentState = SharedModel.State.Downloading;
                sharedModel.metadata.fileName = playEvent.fileId;
                sharedModel.metadata.underFolder = playEvent.underFolder;
                sharedModel.metadata.objectName = playEvent.objectName;
                sharedModel.metadata.modelControlOwner = playEvent.senderPlayerId;
                sharedModel.metadata.isOriginalModel = playEvent.isOriginalModel;
                sharedModel.metadata.modelInitPosition = playEvent.position;
                sharedModel.metadata.modelInitRotation = playEvent.rotation;
                sharedModel.metadata.modelInitScale = playEvent.scale;
                sharedModel.metadata.modelCoOwnerData.coOwnerIds = playEvent.coOwnerIds;
                sharedModel.metadata.isLocked = playEvent.isLocked;
                sharedModel.metadata.isAutoRotating = playEvent.isAutoRotating;
                sharedModel.metadata.createTimeStamp = playEvent.createTimeStamp;
                sharedModel.metadata.ownerName = playEvent.ownerName;

                // Depends on modelControlOwner set just above: when my profile id matches the
                // sender, the file goes to hardDiskCacheLocalFolderName, otherwise to
                // nonOwnerModelLocalFolderName.
                string workingFolder = (VRMeetingDataManager.instance.UsersData.Me.Profile.Id == sharedModel.metadata.modelControlOwner) ? hardDiskCacheLocalFolderName : nonOwnerModelLocalFolderName;
                VRMeeting.Events.UI.FileOpUiEvents.DownloadFileBtnClickEvent pdata = new VRMeeting.Events.UI.FileOpUiEvents.DownloadFileBtnClickEvent();
                // Original models keep their file id unchanged; all others are mapped through
                // GetProperFileID before being used as a relative path.
                string strProcessedTargetFileId = (playEvent.isOriginalModel) ? playEvent.fileId : ModelViewingDevice.GetProperFileID(playEvent.fileId);
                string folderPath = Path.Combine(Application.persistentDataPath, workingFolder);
                var path = Path.Combine(folderPath, strProcessedTargetFileId);
                string processedPath = PathProcess(path);
                // Rejects ids that resolve outside the working folder, for example one containing
                // "../"; the failure goes through OnDownloadFileError, so the state becomes
                // DownloadError and the error delegate is called with retry set to true.
                if (!IsPathInsideFolder(processedPath, folderPath))
                {
                    UnityEngine.Debug.LogError("[ModelDownloader][StartDownload] file path is outside of working folder, file id " + playEvent.id.ToString());
                    OnDownloadFileError("invalid file path");
                    return;
                }
                workingPath = processedPath;
                // Creates the parent of the final file rather than folderPath itself, because a
                // file id can contain sub-folders; the call does nothing if the folder already
                // exists.
                Directory.CreateDirectory(Path.GetDirectoryName(workingPath)); // Create the containing folder
                pdata.landingPath = workingPath;
                pdata.filename = strProcessedTargetFileId;
                pdata.underFolder = playEvent.underFolder;
                UnityEngine.Debug.Log("[ModelDownloader][StartDownload] workingFolder: " + folderPath);

                // The polygon-streaming route skips the pool, clone and disk-cache checks and
                // always downloads, with a 5 second limit, without buffering, straight into
                // workingPath.
                if (sharedModel.metadata.IsPolygonStreaming)
                {
                    string polygonStreamingUrl = sharedModel.metadata.polygonService.fileUrl;
                    // need to record file id before download
                    sharedModel.metadata.downloadFileID = strProcessedTargetFileId;
                    sharedModel.metadata.downloadURL = polygonStreamingUrl;

                    UnityEngine.Debug.Log("[ModelDownloader][StartDownload][PolygonStreaming] DownloadFromUrl");
                    VrMeetingWebServiceHelper webHelper = new VrMeetingWebServiceHelper();
                    currentDownloadingCoroutine = webHelper.DownloadFromUrl(polygonStreamingUrl, pdata, OnDownloadFileComplete, OnWrDownloadComplete, OnDownloadFileError, maxDownloadSeconds: 5,
                    needToBufferData: false, onDownloadProgress: DownloadProgressCb, tempPath: workingPath);
                }
                else if (sharedModel.metadata.IsSketchfabFile)
                {
                    string sketchfabId = sharedModel.metadata.sketchfabId;
                    string sketchfabMetadata = sharedModel.metadata.sketchfabMetadata;
                    VRMeeting.Sketchfab.SketchfabManager.instance.DownloadModel(sketchfabId, sketchfabMetadata, DownloadProgressCb, () => OnWrDownloadComplete(null, workingPath), OnDownloadFileError);
                }
                else
                {
                    VRMeetingWebRequestManager vrMeetingWebRequestManager = CommonComponent.ManagerComponent<WebRequestManager>.Instance as VRMeetingWebRequestManager;
                    string fastKey = string.Empty;
                    string tempFastUrl = string.Empty;
                    // URL priority: the event's cdnUrl, then the URL whose area key matches the
                    // fast area key, then urls[0]; if none applies the URL stays empty and the
                    // sync server is used below.
                    if (!string.IsNullOrEmpty(playEvent.cdnUrl))
                    {
                        UnityEngine.Debug.Log("[ModelDownloader][StartDownload] Got CDN URL, use it");
                        tempFastUrl = playEvent.cdnUrl;
                    }
                    else
                    {
                        if (null != vrMeetingWebRequestManager)
                        {
                            fastKey = vrMeetingWebRequestManager.GetFastAreaKey();
                        }
                        // The two arrays are paired by index, so they must have equal length. For
                        // example, with areaKeys {"us","EU"}, urls {u0,u1} and fast key "eu", the
                        // case-insensitive match picks index 1 and u1; with fast key "jp" there is
                        // no match and u0 is used.
                        if (!string.IsNullOrEmpty(fastKey) && (null != playEvent.areaKeys) && (null != playEvent.urls) && (playEvent.areaKeys.Length == playEvent.urls.Length))
                        {
                            int tempFastKeyIndex = -1;
                            for (int i = 0; i < playEvent.areaKeys.Length; i++)
                            {
                                if (playEvent.areaKeys[i].ToLower() == fastKey.ToLower())
                                {
                                    tempFastKeyIndex = i;
                                    break;
                                }
                            }
                            if (tempFastKeyIndex >= 0)
                            {
                                tempFastUrl = playEvent.urls[tempFastKeyIndex];
                                UnityEngine.Debug.Log("[ModelDownloader][StartDownload] The fast key is : " + fastKey);
                            }
                            else
                            {
                                if (playEvent.urls.Length > 0)
                                {
                                    UnityEngine.Debug.Log("[ModelDownloader][StartDownload] tempFastKeyIndex < 0, use the 1st url");
                                    tempFastUrl = playEvent.urls[0];
                                }
                                else
                                {
                                    UnityEngine.Debug.LogError("[ModelDownloader][StartDownload] playEvent.urls.Length is 0");
                                }
                            }
                        }
                        else
                        {
                            UnityEngine.Debug.LogError("[ModelDownloader][StartDownload] No data for area keys and URLs");
                        }
                    }
                    // Recorded before the pool and same-source lookups, so those lookups receive
                    // sharedModel with the chosen id and URL already set.
                    sharedModel.metadata.downloadFileID = strProcessedTargetFileId;
                    sharedModel.metadata.downloadURL = tempFastUrl;
                    //check if in model pool
                    if (ModelViewingDevice.instance.ModelPooling.GetFromPool(sharedModel))
                    {
                        UnityEngine.Debug.Log("[ModelDownloader][StartDownload][Leave] " + playEvent.id.ToString() + " get from ModelPool.");
                        return;
                    }
                    //不一定是alive的model，可能是譧download完或是loaded的model
                    sameSource = ModelViewingDevice.instance.FindAlivedSameSourceModel(sharedModel);
                    if (null != sameSource)
                    {
                        UnityEngine.Debug.Log("[ModelDownloader][StartDownload] find same model source, my id=" + sharedModel.ID.ToString() + " sameSource id=" + sameSource.ID.ToString());
                        sharedModel.WaitForClone();
                        UnityEngine.Debug.Log("[ModelDownloader][StartDownload][Leave] " + playEvent.id.ToString() + " wait for clone.");
                        return;
                    }
                    //check if file exists
                    if (File.Exists(workingPath))
                    {
                        UnityEngine.Debug.Log("[ModelDownloader][StartDownload] " + playEvent.id.ToString() + " hard disk file found");
                        if (ModelViewingDevice.instance.IsHardDiskCacheFileUpToDate(sharedModel.metadata.lastWriteTimeStamp, workingPath))
                        {
                            UnityEngine.Debug.Log("[ModelDownloader][StartDownload] hard disk data up to date");
                            // Reports success synchronously with null data and the cached path;
                            // unlike OnWrDownloadComplete, this path does not set the state to
                            // Downloaded.
                            OnDownloadSuccess(null, workingPath, sharedModel);
                            UnityEngine.Debug.Log("[ModelDownloader][StartDownload][Leave] " + playEvent.id.ToString() + " get from hard disk cache");
                            return;
                        }
                    }
                    //request model data .
                    VrMeetingWebServiceHelper tempWebHelper = new VrMeetingWebServiceHelper();
                    // With no URL the file comes from the sync web server, authorised by the
                    // current file room's token, with a 180 second limit and buffered data.
                    if (string.IsNullOrEmpty(tempFastUrl))
                    {
                        UnityEngine.Debug.Log("[ModelDownloader][StartDownload] No blob URL, try to download from sync web server");
                        VRMeeting.Data.FileAndTokenData fileAndToken = new VRMeeting.Data.FileAndTokenData();
                        fileAndToken.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                        fileAndToken.filepath = strProcessedTargetFileId;
                        fileAndToken.underFolder = playEvent.underFolder;
                        UnityEngine.Debug.Log("lpath: " + pdata.landingPath + " ,fname: " + pdata.filename);
                        UnityEngine.Debug.Log("filepath: " + fileAndToken.filepath + ", under folder :" + fileAndToken.underFolder);

                        currentDownloadingCoroutine = tempWebHelper.DownloadFileWithTokenRequestEx(fileAndToken, pdata, OnDownloadFileComplete, OnWrDownloadComplete, OnDownloadFileError, maxDownloadSeconds: 180, needToBufferData: true, onDownloadProgress: DownloadProgressCb);
                    }
                    else
                    {
                        UnityEngine.Debug.Log("[ModelDownloader][StartDownload] using blob URL (tempFastUrl)");
                        // The size is fetched asynchronously, so the lambda runs after this method
                        // has returned and first discards the result if Cancel ran in the
                        // meantime.
                        vrMeetingWebRequestManager.GetContentLength(tempFastUrl, (long length) =>
                        {
                            if (SharedModel.State.CancelDownload == sharedModel.CurrentState)
                            {
                                UnityEngine.Debug.Log("[ModelDownloader][StartDownload] download cancelled, file id: " + playEvent.id.ToString());
                                return;
                            }
                            bool goodToDownload = true;
                            LimitationForMobile.Limitation fileSizeLimit = LimitationForMobile.CheckFileSize(length);
                            // Size limits apply only on mobile. On Warning the download continues
                            // only if the user has already confirmed; otherwise the model asks for
                            // confirmation and nothing downloads yet.
                            if ((LimitationForMobile.Limitation.Warning == fileSizeLimit) && IsMobilePlatform())
                            {
                                goodToDownload = sharedModel.ConfirmedToDownload;
                                if (!goodToDownload)
                                {
                                    UnityEngine.Debug.Log("[ModelDownloader][StartDownload] model file size warning, file id: " + playEvent.id.ToString());
                                    sharedModel.WaitForUserConfirmDownload();
                                }
                            }
                            else if ((LimitationForMobile.Limitation.Error == fileSizeLimit) && IsMobilePlatform())
                            {
                                UnityEngine.Debug.Log("[ModelDownloader][StartDownload] model file size error, file id: " + playEvent.id.ToString());
                                goodToDownload = false;
                                sharedModel.Close3DLoadingUI();
                                sharedModel.CurrentState = SharedModel.State.DownloadError;
                                OnDownloadError("STRING_MemoryLimit", false, sharedModel);
                            }

                            if (goodToDownload)
                            {
                                UnityEngine.Debug.Log("[ModelDownloader][StartDownload] goodToDownload: DownloadFromUrl");
                                // The time limit assumes about 50 KB per second with a floor of 60
                                // s. For example, 10,485,760 bytes / 50 / 1024 = 204.8, truncated
                                // to 204 s; a 1 MB file gives 20, so 60 s is used.
                                currentDownloadingCoroutine = tempWebHelper.DownloadFromUrl(tempFastUrl, pdata, OnDownloadFileComplete, OnWrDownloadComplete, OnDownloadFileError,
                                    maxDownloadSeconds: Mathf.Max(60, (int)(length / 50.0f / 1024)), needToBufferData: true, onDownloadProgress: DownloadProgressCb, tempPath: workingPath);
                            }
                        });
                    }
                    // Logged before the size callback above has run, so on the blob route the
                    // download has not started yet at this point.
                    UnityEngine.Debug.Log("[ModelDownloader][StartDownload][Leave] " + playEvent.id.ToString());
                }
            }

            /// <summary>
            /// Sets CancelDownload before anything else, so pending asynchronous callbacks that
            /// check the state see it. It stops any web-helper coroutine, closes the loading UI
            /// and, for regular files only, writes the metadata file next to workingPath.
            /// </summary>
            public void Cancel()
            {
                UnityEngine.Debug.Log("[ModelDownloader][Cancel][Enter] file id=" + sharedModel.ID.ToString());
                sharedModel.CurrentState = SharedModel.State.CancelDownload;

                if (null != currentDownloadingCoroutine)
                {
                    VrMeetingWebServiceHelper webHelper = new VrMeetingWebServiceHelper();
                    webHelper.CancelDownloadImmediately(currentDownloadingCoroutine);
                    currentDownloadingCoroutine = null;
                }

                sharedModel.Close3DLoadingUI();

                ModelMetadata metadata = sharedModel.metadata;
                if (!metadata.IsPolygonStreaming && !metadata.IsSketchfabFile)
                {
                    UnityEngine.Debug.Log("[ModelViewingDevice][OnDownloadSuccess][PolygonStreaming] get streaming url");
                    ModelViewingDevice.instance.SaveMetaDataFile(workingPath, metadata, false);
                }

                UnityEngine.Debug.Log("[ModelDownloader][Cancel][Leave] file id=" + sharedModel.ID.ToString());
            }

            /// <summary>
            /// Logs only; the real completion handling is in OnWrDownloadComplete, which the
            /// helpers receive as a separate callback.
            /// </summary>
            void OnDownloadFileComplete(string msg)
            {
                UnityEngine.Debug.Log("[ModelDownloader][OnDownloadFileComplete] msg=" + msg);
            }

            /// <summary>
            /// Compares full paths after forcing exactly one trailing separator on the folder, so
            /// "/data/cache" does not accept "/data/cache2/x". The comparison is ordinal and
            /// case-insensitive, and any exception from GetFullPath, such as invalid characters,
            /// makes the result false.
            /// </summary>
            private static bool IsPathInsideFolder(string path, string folder)
            {
                try
                {
                    string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    string fullPath = Path.GetFullPath(path);
                    return fullPath.StartsWith(fullFolder, System.StringComparison.OrdinalIgnoreCase);
                }
                catch (System.Exception)
                {
                    return false;
                }
            }

            /// <summary>
            /// Forwards progress to the model's loading display.
            /// </summary>
            void DownloadProgressCb(float inProg)
            {
                sharedModel.ChangeProgress(inProg);
            }

            /// <summary>
            /// Common success path for the web-helper and Sketchfab routes: it marks the model
            /// Downloaded, drops the finished coroutine handle so Cancel will not stop it, and
            /// passes on whatever data and landing path the source supplied.
            /// </summary>
            void OnWrDownloadComplete(byte[] inData , string inLandingPath)
            {
                UnityEngine.Debug.Log("[ModelDownloader][OnWrDownloadComplete][Enter]");
                sharedModel.CurrentState = SharedModel.State.Downloaded;
                currentDownloadingCoroutine = null;
                OnDownloadSuccess(inData, inLandingPath, sharedModel);
                UnityEngine.Debug.Log("[ModelDownloader][OnWrDownloadComplete][Leave]");
            }

            /// <summary>
            /// Common failure path: it sets DownloadError, closes the loading UI and reports with
            /// retry set to true.
            /// </summary>
            void OnDownloadFileError(string msg)
            {
                UnityEngine.Debug.LogError("[ModelDownloader][OnDownloadFileError] msg: " + msg);
                sharedModel.CurrentState = SharedModel.State.DownloadError;
                sharedModel.Close3DLoadingUI();
                OnDownloadError(msg, true, sharedModel);
            }
        }//end of ModelDownloader class


        internal partial class ModelLoader
        {
            /// <summary>
            /// Set by LoadObject or LoadPolygonStreamingObject; the completion callbacks call them,
            /// so one of those two methods has to run first.
            /// </summary>
            LoadSuccessDelegate OnLoadSuccess = null;
            LoadErrorDelegate OnLoadError = null;
            internal SharedModel sharedModel;
            /// <summary>
            /// File to load and, for regular files, the file that DeleteTempFile removes together
            /// with its metadata sidecar.
            /// </summary>
            string workingPath = string.Empty;
            /// <summary>
            /// The instantiated result; on the polygon-streaming route it holds the parent object
            /// until success hands it over and resets this field to null.
            /// </summary>
            internal GameObject currentModel;
            TriLibCore.AssetLoaderContext assetLoaderContext = null;
            /// <summary>
            /// Completion status saved when a mobile warning pauses the load; the parameterless
            /// OnLoadObjectComplete replays it after the user confirms.
            /// </summary>
            AssetBundleTool.ABLoadCompleteStatus aBLoadCompleteStatus;

            internal ModelLoader(string workingPath, SharedModel sharedModel)
            {
                this.workingPath = workingPath;
                this.sharedModel = sharedModel;
            }

            /// <summary>
            /// Marks the model AbortLoad, which the polygon-streaming callbacks check. Clearing the
            /// saved status's object makes a later replay take the failure branch. Only a
            /// polygon-streaming result is destroyed here, and the temporary files are removed
            /// last.
            /// </summary>
            public void Abort()
            {
                UnityEngine.Debug.Log("[ModelDownloader][Abort][Enter] id " + sharedModel.ID.ToString());
                sharedModel.CurrentState = SharedModel.State.AbortLoad;
                if (null != assetLoaderContext)
                {
                    assetLoaderContext.Tasks.Clear();
                    assetLoaderContext = null;
                }
                aBLoadCompleteStatus.assetGameObjectObject = null;

                if (sharedModel.metadata.IsPolygonStreaming && null != currentModel)
                {
                    Destroy(currentModel.gameObject);
                    currentModel = null;
                }

                DeleteTempFile();
                UnityEngine.Debug.Log("[ModelDownloader][Abort][Leave] id " + sharedModel.ID.ToString());
            }

            /// <summary>
            /// Sets Loading and runs the memory check with ratio 1.5 before the bundle is read; the
            /// bundle helper reports back through OnLoadObjectComplete.
            /// </summary>
            internal void LoadObject(AssetBundleTool.AssetBundleHelper abHelper, LoadSuccessDelegate onLoadSuccess, LoadErrorDelegate onLoadError)
            {
                OnLoadSuccess = onLoadSuccess;
                OnLoadError = onLoadError;
                sharedModel.CurrentState = SharedModel.State.Loading;
                ModelViewingDevice.instance.CheckOutOfMemoryBeforeLoadModel(workingPath, ratio:1.5f);
                bool onlyAddMyShadertoMaterials = false;
                abHelper.LoadBundle(workingPath, sharedModel.metadata.underFolder, sharedModel.metadata.objectName, onlyAddMyShadertoMaterials, OnLoadObjectComplete);
            }

            /// <summary>
            /// Resumes a load that was paused for user confirmation, using the status saved when
            /// the warning was raised.
            /// </summary>
            internal void OnLoadObjectComplete()
            {
                OnLoadObjectComplete(aBLoadCompleteStatus);
            }

            /// <summary>
            /// Checks run in order: graphics memory, then (on mobile, unless already confirmed)
            /// face count, then texture size; only if all pass is the object instantiated. Each
            /// error sets LoadError and reports a string key, and each warning saves the status and
            /// waits for the user.
            /// </summary>
            internal void OnLoadObjectComplete(AssetBundleTool.ABLoadCompleteStatus loadCompleteStatus)
            {
                sharedModel.metadata.fileType = VRMeeting.Events.UI.FileType.AssetBundle;
                if (loadCompleteStatus.isSuccess && loadCompleteStatus.assetGameObjectObject != null)
                {
                    RemoveAssetbundlePlatformSuffix(ref sharedModel.metadata.fileName);

                    System.Collections.Generic.List<Texture> allTextures = new System.Collections.Generic.List<Texture>();
                    GetAllTexturesOfObject(loadCompleteStatus.assetGameObjectObject, allTextures);
                    int totalTextureSize = 0;
                    foreach (var texture in allTextures)
                    {
                        int textureSize = GetTextureSizeInBytes(texture);
                        totalTextureSize += textureSize;
                    }
                    // Integer division truncates, for example 5,000,000 bytes / 1024 / 1024 gives
                    // 4 MB, so the mobile texture limit sees whole megabytes only.
                    int totalTextureSizeInMBytes = totalTextureSize / 1024 / 1024;
                    UnityEngine.Debug.Log(sharedModel.ID.ToString() + " total texture size=" + totalTextureSizeInMBytes + "MB");

                    // SystemInfo.graphicsMemorySize is in megabytes, and the sum on the next line
                    // is converted to megabytes too. For example, a 4096 MB GPU gives a limit of
                    // 3481.6 MB for the current texture memory plus this model's textures.
                    float maxGraphicsMemorySize = SystemInfo.graphicsMemorySize * 0.85f;
                    float kbRemained = (float)((ulong)Texture.currentTextureMemory + (ulong)totalTextureSize) / 1024 / 1024;
                    if (kbRemained >= maxGraphicsMemorySize)
                    {
                        UnityEngine.Debug.LogError("[ModelLoader][OnLoadObjectComplete] out of graphics memory error, file: " + sharedModel.metadata.fileName);
                        sharedModel.CurrentState = SharedModel.State.LoadError;
                        OnLoadError("STRING_3DModelOutOfMemory", sharedModel);
                        return;
                    }

                    // Once ConfirmedToLoad is set, the replay skips all mobile limits, so the
                    // user's confirmation of one warning also passes any later warning.
                    if (IsMobilePlatform() && !sharedModel.ConfirmedToLoad)
                    {
                        LimitationForMobile.Limitation limitationOfFacesCount = LimitationForMobile.CheckFaceCount(loadCompleteStatus.faceCount);
                        if (LimitationForMobile.Limitation.Error == limitationOfFacesCount)
                        {
                            UnityEngine.Debug.LogError("[ModelLoader][OnLoadObjectComplete] too many polygon error.");
                            sharedModel.CurrentState = SharedModel.State.LoadError;
                            OnLoadError("STRING_TooManyPolygons", sharedModel);
                            return;
                        }
                        else if (LimitationForMobile.Limitation.Warning == limitationOfFacesCount)
                        {
                            UnityEngine.Debug.LogError("[ModelLoader][OnLoadObjectComplete] too many polygon warning.");
                            aBLoadCompleteStatus = loadCompleteStatus;
                            sharedModel.WaitForUserConfirmLoad("STRING_3DModelFaceCountWarning");
                            return;
                        }

                        LimitationForMobile.Limitation limitationOfTexturesSize = LimitationForMobile.CheckTextureSizeInMB(totalTextureSizeInMBytes);
                        if (LimitationForMobile.Limitation.Error == limitationOfTexturesSize)
                        {
                            UnityEngine.Debug.LogError("[ModelLoader][OnLoadObjectComplete] too many texture error, file: " + sharedModel.metadata.fileName);
                            DumpTextures(allTextures);
                            sharedModel.CurrentState = SharedModel.State.LoadError;
                            OnLoadError("STRING_MemoryLimit", sharedModel);
                            return;
                        }
                        else if (LimitationForMobile.Limitation.Warning == limitationOfTexturesSize)
                        {
                            UnityEngine.Debug.LogError("[ModelLoader][OnLoadObjectComplete] too many texture warning, file: " + sharedModel.metadata.fileName);
                            DumpTextures(allTextures);
                            aBLoadCompleteStatus = loadCompleteStatus;
                            sharedModel.WaitForUserConfirmLoad("STRING_3DModelTextureSizeWarning");
                            return;
                        }
                    }//end of mobile checking
                     //load success
                    currentModel = Instantiate(loadCompleteStatus.assetGameObjectObject, null, false);
                    currentModel.name = loadCompleteStatus.assetBundleMainObjectName;
                    OnLoadSuccess(currentModel, sharedModel);
                }
                else
                {
                    UnityEngine.Debug.LogError("asset bundle load fail");
                    sharedModel.CurrentState = SharedModel.State.LoadError;
                    OnLoadError("STRING_LoadFailed", sharedModel);
                }
            }

            /// <summary>
            /// Returns true for polygon-streaming and Sketchfab models without deleting anything.
            /// For a regular file it deletes the file and its metadata sidecar if present and
            /// returns true. It returns false only when no working path is set.
            /// </summary>
            internal bool DeleteTempFile()
            {
                if (sharedModel.metadata.IsPolygonStreaming)
                {
                    //file is not saved
                    UnityEngine.Debug.Log("[ModelLoader][PolygonStreaming][DeleteTempFile] file: " + workingPath);
                    return true;//do nothing
                }
                else if (sharedModel.metadata.IsSketchfabFile)
                {
                    //file is not saved
                    UnityEngine.Debug.Log("[ModelLoader][Sketchfab][DeleteTempFile] file: " + workingPath);
                    return true;
                }
                else if (!string.IsNullOrEmpty(workingPath))
                {
                    // delete actual asset bundles from temporary/none-saving folder
                    if (File.Exists(workingPath))
                    {
                        UnityEngine.Debug.Log("[ModelLoader][DeleteTempFile] delete file. sharedModel.ID: " + sharedModel.ID.ToString());
                        //if next following models are in the path, it won't load model 
                        File.Delete(workingPath);
                    }
                    
                    //delete original meta data file
                    string oriMetaDataFilePath = workingPath + metaDataFileExtension;
                    
                    if (File.Exists(oriMetaDataFilePath))
                    {
                        File.Delete(oriMetaDataFilePath);
                        UnityEngine.Debug.Log("[ModelLoader][DeleteTempFile] delete meta data file sharedModel.ID: " + sharedModel.ID.ToString());
                    }
                    return true;
                }
                else
                    return false;
            }

            /// <summary>
            /// This method does not set Loading itself, yet both streaming callbacks act only when
            /// CurrentState is Loading. A missing URL fails before any object exists, so nothing
            /// needs destroying then.
            /// </summary>
            internal void LoadPolygonStreamingObject(StreamController streamController, LoadSuccessDelegate onLoadSuccess, LoadErrorDelegate onLoadError)
            {
                UnityEngine.Debug.Log("[ModelLoader][PolygonStreaming][LoadPolygonStreamingObject]");
                OnLoadSuccess = onLoadSuccess;
                OnLoadError = onLoadError;
                if(string.IsNullOrEmpty(sharedModel.metadata.polygonStreamingUrl))
                {
                    UnityEngine.Debug.Log("[ModelLoader][PolygonStreaming][LoadPolygonStreamingObject] No polygon streaming url");
                    LoadPolygonStreamingObjectFail(new System.Exception("No polygon streaming url"));
                    return;
                }

                // The streaming model is placed under a new empty parent, and that parent, not the
                // streaming object, becomes currentModel and is what success hands over.
                GameObject parentGO = new GameObject("Model Parent");
                StreamingModel streamModel = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.TBDPrefabsCategory.streamModelPrefab).GetComponent<StreamingModel>();
                streamModel.sourceUrl = sharedModel.metadata.polygonStreamingUrl;
                streamModel.streamController = streamController;
                streamModel.transform.parent = parentGO.transform;

                sharedModel.metadata.fileType = VRMeeting.Events.UI.FileType.Polygon_Streaming;
                currentModel = parentGO;
                streamModel.SetLoadedCallback(LoadPolygonStreamingObjectSuccess);
                streamModel.SetLoadFailedCallback(LoadPolygonStreamingObjectFail);
            }

            /// <summary>
            /// If the state has left Loading, for example after Abort, the result is destroyed
            /// instead of delivered; after a hand-off the field is reset to null so a later Abort
            /// will not destroy the delivered object.
            /// </summary>
            internal void LoadPolygonStreamingObjectSuccess()
            {
                UnityEngine.Debug.Log("[ModelLoader][PolygonStreaming][LoadPolygonStreamingObjectSuccess]");
                if(sharedModel.CurrentState != SharedModel.State.Loading)
                {
                    UnityEngine.Debug.Log("[ModelLoader][PolygonStreaming][LoadPolygonStreamingObjectSuccess] model is removed");
                    if (null != currentModel)
                    {
                        Destroy(currentModel);
                        currentModel = null;
                    }
                    return;
                }

                OnLoadSuccess(currentModel, sharedModel);
                currentModel = null;
            }

            /// <summary>
            /// The partial object is always destroyed, but the error is reported only if the model
            /// is still Loading.
            /// </summary>
            internal void LoadPolygonStreamingObjectFail(System.Exception e)
            {
                UnityEngine.Debug.Log("[ModelLoader][PolygonStreaming][LoadPolygonStreamingObjectFail]");
                if (null != currentModel)
                {
                    Destroy(currentModel);
                    currentModel = null;
                }
                if (sharedModel.CurrentState != SharedModel.State.Loading)
                {
                    UnityEngine.Debug.Log("[ModelLoader][PolygonStreaming][LoadPolygonStreamingObjectSuccess] model is removed");
                    return;
                }
                OnLoadError("STRING_NoModel", sharedModel);
            }
        }//end of ModelLoader class
    }
}
