/*
 * Opens model files from the user's file list in turn to test loading. Two seconds after start it
 * requests the root file list and keeps only Windows asset bundles and zip archives, which shows a
 * Start Test button. Each successful model open waits two seconds and then opens the next file,
 * wrapping to the first. A request error stops the cycle and shows its message. Before the
 * filtering, the blob URL arrays of paired Windows and Android bundles are merged into each other.
 */
using CommonComponent;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.Events;
using VRMeeting.Events.UI;
using VRMeeting.Menu;

public class TestLoadModel : MonoBehaviour
{
    /// <summary>
    /// Filled by OnFileListComplete. It is empty until the request returns, which keeps the Start
    /// Test button hidden.
    /// </summary>
    private FileOpUiEvents.SingleFileData[] modelFiles = new FileOpUiEvents.SingleFileData[0];
    /// <summary>
    /// Index of the file opened last by LoadNextModel, advanced modulo the list length.
    /// </summary>
    private int currentModel = 0;

    private string filename = string.Empty;
    private string errorMsg = string.Empty;

    enum LoadingState
    {
        None,
        Loading,
        Success,
        Failed,
    }
    /// <summary>
    /// Shown in the status label. LoadModel sets Loading, and the two event handlers set Success or
    /// Failed.
    /// </summary>
    LoadingState loadingState = LoadingState.None;

    // Start is called before the first frame update
    void Start()
    {
        // Invoke finds the method by its name string, so renaming RequestFileList also means
        // changing this string.
        Invoke("RequestFileList", 2.0f);
    }

    private void OnEnable()
    {
        // OnDisable removes these same two handlers, so events are handled only while the
        // component is enabled.
        EventBus.StartListeningEvent<OpenFileCompleteEvent>(OnOpenFileComplete);
        EventBus.StartListeningEvent<FileRequestErrorEvent>(OnFileRequestError);
    }

    private void OnDisable()
    {
        EventBus.StopListeningEvent<OpenFileCompleteEvent>(OnOpenFileComplete);
        EventBus.StopListeningEvent<FileRequestErrorEvent>(OnFileRequestError);
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnGUI()
    {
        string statusText = "State: " + loadingState.ToString() + " " + filename;
        GUI.Label(new Rect(10, 10, 450, 30), statusText);

        GUI.Label(new Rect(10, 40, 450, 30), errorMsg);

        if (modelFiles.Length > 0)
        {
            int height = 80;
            if (GUI.Button(new Rect(10, height, 150, 30), "Start Test"))
            {
                // Always opens the first file. currentModel is not reset, so the next automatic
                // step moves on from its last value.
                LoadModel(modelFiles[0]);
            }
        }
    }


    #region Load Model
    private void OnOpenFileComplete(OpenFileCompleteEvent theEvent)
    {
        // Only asset bundle, FBX, OBJ and glTF opens count as success and schedule the next load;
        // other file types are ignored.
        if (FileType.AssetBundle == theEvent.fileType
            || FileType.Model_Fbx == theEvent.fileType
            || FileType.Model_Obj == theEvent.fileType
            || FileType.Model_glTF == theEvent.fileType
            )
        {
            loadingState = LoadingState.Success;
            Invoke("LoadNextModel", 2f);
        }
    }

    void OnFileRequestError(FileRequestErrorEvent theEvent)
    {
        loadingState = LoadingState.Failed;
        // No further load is scheduled, so the cycle stops at the failed file until Start Test is
        // pressed.
        errorMsg = theEvent.msg;
        
        Debug.Log("FileRequestErrorEvent failed: " + theEvent.msg);
    }


    void LoadNextModel()
    {
        // With one file nothing more is loaded. With 3 files and currentModel 2, the next index is
        // (2+1)%3 = 0.
        if(modelFiles.Length > 1)
        {
            currentModel++;
            currentModel = currentModel%modelFiles.Length;
            LoadModel(modelFiles[currentModel]);
        }
    }

    private void LoadModel(FileOpUiEvents.SingleFileData _fd)
    {
        errorMsg = string.Empty;
        loadingState = LoadingState.Loading;
        this.filename = _fd.name;

        // Only names ending in .ab or .zip, checked case-insensitively, raise an open event, and
        // both branches raise the same event. For any other name the state stays at Loading.
        if (_fd.name.ToLower().EndsWith(".ab"))
        {
            EventBus.TriggerEvent(new Open3DModelFileEvent(_fd.name, _fd.underFolder, _fd.blobData, Vector3.zero, _fd.lastWriteTimeStamp, null));
        }
        else if (_fd.name.ToLower().EndsWith(".zip"))
        {// openfile command
            EventBus.TriggerEvent(new Open3DModelFileEvent(_fd.name, _fd.underFolder, _fd.blobData, Vector3.zero, _fd.lastWriteTimeStamp, null));
        }
    }
    #endregion


    #region File Browser
    private void RequestFileList()
    {
        Debug.Log("FileBrowserController::RequestFileList");
        // Asks for the root folder (empty filepath) using the current file room token and the
        // signed-in user's profile id.
        FileAndTokenData data = new FileAndTokenData();
        data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
        data.filepath = "";
        data.viveportId = VRMeetingDataManager.instance.UsersData.Me.Profile.ViveportId;

        var helper = new VrMeetingWebServiceHelper();
        helper.GetFileListRequest(data, OnFileListComplete, OnRequestFileListError);
    }

    void OnFileListComplete(FileOpUiEvents.ShowFileListEvent data)
    {
        ParseAssetBundleBlobUrl(data.files);

        List<FileOpUiEvents.SingleFileData> files = new List<FileOpUiEvents.SingleFileData>();
        foreach (FileOpUiEvents.SingleFileData file in data.files)
        {
            // These suffix checks are case-sensitive. Android bundles are dropped here, but their
            // URLs were already appended to their Windows partners.
            if (file.name.EndsWith("_windows.ab"))
            {
                files.Add(file);
            }
            else if (file.name.EndsWith(".zip"))
            {
                files.Add(file);
            }
        }

        modelFiles = files.ToArray();
    }

    void OnRequestFileListError(string str)
    {
        Debug.LogError("OnRequestFileListError:" + str);
    }

    /// <summary>
    /// For each bundle named x_windows.ab that has an x_android.ab partner, or the other way round,
    /// appends the partner's blob URL entries to its own array in place. Because the arrays grow
    /// while the loop runs, the result depends on list order. With windows [a] listed before
    /// android [b], windows becomes [a,b], and android then appends that longer array and ends as
    /// [b,a,b].
    /// </summary>
    private void ParseAssetBundleBlobUrl(FileOpUiEvents.SingleFileData[] _allfiles)
    {
        // to combline all platform's assetbundle for client to downaload source
        try
        {

            for (int i = 0; i < _allfiles.Length; i++)
            {
                FileOpUiEvents.SingleFileData sfd = _allfiles[i];
                if (sfd == null) continue;

                // The comparison is case-sensitive, so a name ending in ".AB" is skipped.
                if (Path.GetExtension(sfd.name) != ".ab") continue;

                if (sfd.blobData == null || sfd.blobData.blobServiceURL == null)
                    continue;

                if (sfd.name.EndsWith("_windows.ab"))
                {
                    string anotherpl = sfd.name.Replace("_windows.ab", "_android.ab");
                    for (int j = 0; j < _allfiles.Length; j++)
                    {
                        FileOpUiEvents.SingleFileData vsfd = _allfiles[j];
                        if (vsfd.name != anotherpl) continue;
                        if (vsfd.blobData == null || vsfd.blobData.blobServiceURL == null)
                            continue;

                        // startIndex keeps the old length, so the partner's entries are copied
                        // into the newly added tail.
                        int startIndex = sfd.blobData.blobServiceURL.Length;
                        Array.Resize(ref sfd.blobData.blobServiceURL, sfd.blobData.blobServiceURL.Length + vsfd.blobData.blobServiceURL.Length);
                        Array.Copy(vsfd.blobData.blobServiceURL, 0, sfd.blobData.blobServiceURL, startIndex, vsfd.blobData.blobServiceURL.Length);
                    }
                }
                else if (sfd.name.EndsWith("_android.ab"))
                {
                    string anotherpl = sfd.name.Replace("_android.ab", "_windows.ab");
                    for (int j = 0; j < _allfiles.Length; j++)
                    {
                        FileOpUiEvents.SingleFileData vsfd = _allfiles[j];
                        if (vsfd.name != anotherpl) continue;
                        if (vsfd.blobData == null || vsfd.blobData.blobServiceURL == null)
                            continue;

                        int startIndex = sfd.blobData.blobServiceURL.Length;
                        Array.Resize(ref sfd.blobData.blobServiceURL, sfd.blobData.blobServiceURL.Length + vsfd.blobData.blobServiceURL.Length);
                        Array.Copy(vsfd.blobData.blobServiceURL, 0, sfd.blobData.blobServiceURL, startIndex, vsfd.blobData.blobServiceURL.Length);
                    }
                }
            }
        }
        catch (Exception e)
        {
            // An exception stops the remaining merges but keeps those already made.
            // OnFileListComplete still filters the list afterwards.
            Debug.LogError("[OnFileListComplete][Parse AssetBundle blob url] " + e);
        }
    }
    #endregion
}
