using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using CommonComponent;
using VRMeeting.Data;
using VRMeeting.Events.UI;
using VRMeeting.Session;

namespace VRMeeting
{
    /// <summary>
    /// Client of the meeting web service: JSON requests to the service's base URL (a setting).
    /// Its request methods come with the files that call them.
    /// </summary>
    public class VrMeetingWebServiceHelper
    {
        public static string WebServiceUrl { get; set; } = string.Empty;

        /// <summary>The avatar pictures of the users with these iris (users without one are left out).</summary>
        public IEnumerator GetUserAvatarUrlsRequest(AddressBook.VRMeetingAddressBookAvatarUrlManager.UserAvatarUrlsInput input, Action<string> onSuccess, Action<string> onError)
        {
            return SendJsonRequest("addressbook/avatar_urls", input, onSuccess, onError);
        }

        /// <summary>Signs the user in to a room: the reply is a LoginOutputModel, a refusal an error code.</summary>
        public IEnumerator LoginRequest(LoginInputModel data, Action<string> onSuccess, Action<string> onError)
        {
            return SendJsonRequest("login", data, onSuccess, onError);
        }

        /// <summary>The rooms (OrgMeetingAndTypeModels) of the organisations the account belongs to.</summary>
        public IEnumerator RetrieveOrgMeetingsRequest(Altatro.TALRATIX.OMC.AccountId<string> input, Action<string> onSuccess, Action<string> onError)
        {
            return SendJsonRequest("talratix/orgmeeting/list", input, onSuccess, onError);
        }

        /// <summary>Whether the room is locked: true or false.</summary>
        public IEnumerator CheckMeetingRoomLockedRequest(Altatro.TALRATIX.OMC.RoomToken<string> input, Action<string> onSuccess, Action<string> onError)
        {
            return SendJsonRequest("talratix/orgmeeting/locked", input, onSuccess, onError);
        }

        protected IEnumerator SendJsonRequest(string route, object requestData, Action<string> onSuccess, Action<string> onError)
        {
            string url = WebServiceUrl.TrimEnd('/') + "/" + route.TrimStart('/');
            using (UnityWebRequest request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST))
            {
                request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(JsonUtility.ToJson(requestData)));
                request.downloadHandler = new DownloadHandlerBuffer();
                request.SetRequestHeader("Content-Type", "application/json");
                yield return request.SendWebRequest();
                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError("[VrMeetingWebServiceHelper][SendJsonRequest] " + url + ": " + request.error);
                    onError?.Invoke(string.IsNullOrEmpty(request.downloadHandler.text) ? request.error : request.downloadHandler.text);
                    yield break;
                }
                onSuccess?.Invoke(request.downloadHandler.text);
            }
        }

        /// <summary>Runs a request in the scene (on the WebRequestManager).</summary>
        protected Coroutine Run(IEnumerator request)
        {
            return ManagerComponent<WebRequestManager>.Instance.StartCoroutine(request);
        }

        public void SetPresenterRequest(PresenterInputData inputData, CallbackDefs.VoidDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Run(SendJsonRequest("presenter/set", inputData, str => inCb?.Invoke(), str => inErrCb?.Invoke(str)));
        }

        public void ClearPresenterRequest(PresenterInputData inputData, CallbackDefs.VoidDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Run(SendJsonRequest("presenter/clear", inputData, str => inCb?.Invoke(), str => inErrCb?.Invoke(str)));
        }

        /// <summary>The number of pages of a document (PDF or presentation) of the room.</summary>
        public void GetPdfTotalPagesRequest(FileAndTokenData inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Run(SendJsonRequest("document/total-pages", inputData, str => inCb(str), str => inErrCb?.Invoke(str)));
        }

        /// <summary>The URL of a document page's image (to inUrlCb), then the image downloaded (to inCompleteCb).</summary>
        public void OpenPdfPageIndexRequest(FilePdfInputData inputData, WebRequestDownloadComplete inCompleteCb, CallbackDefs.StringDelegate inUrlCb, CallbackDefs.StringDelegate inErrCb)
        {
            Run(SendJsonRequest("document/page", inputData, url =>
            {
                inUrlCb?.Invoke(url);
                DownloadFromUrl(url, new FileOpUiEvents.DownloadFileBtnClickEvent(), null, inCompleteCb, inErrCb);
            }, str => inErrCb?.Invoke(str)));
        }

        /// <summary>Keeps the shared PDF's page and view at the web service; answers the kept view (a RequestRoomDataEvent).</summary>
        public void SetPdfShareStatusRequest(FilePdfInputData inputData, bool bNeedResponse, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Run(SendJsonRequest("pdf/share-status", inputData, str => inCb?.Invoke(str), str => inErrCb?.Invoke(str)));
        }

        /// <summary>A presentation page converted to HLS: its MovieHlsData as JSON.</summary>
        public void OpenPptHlsRequest(FilePdfInputData inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Run(SendJsonRequest("ppt/hls/open", inputData, str => inCb?.Invoke(str), str => inErrCb?.Invoke(str)));
        }

        public void ClosePptRequest(FileAndTokenData inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Run(SendJsonRequest("ppt/close", inputData, str => inCb?.Invoke(str), str => inErrCb?.Invoke(str)));
        }

        /// <summary>A movie converted to HLS: its MovieHlsData as JSON.</summary>
        public void OpenMovieHlsRequest(FileAndTokenData inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Run(SendJsonRequest("movie/hls/open", inputData, str => inCb?.Invoke(str), str => inErrCb?.Invoke(str)));
        }

        /// <summary>A movie streamed by RTSP: its URL as a JSON string.</summary>
        public void OpenMovieRtspRequest(FileAndTokenData inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Run(SendJsonRequest("movie/rtsp/open", inputData, str => inCb?.Invoke(str), str => inErrCb?.Invoke(str)));
        }

        public void GetMediaTokenRequest(string assetInfoId, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Run(SendJsonRequest("media/token", new FileAndTokenData { filepath = assetInfoId }, str => inCb?.Invoke(str), str => inErrCb?.Invoke(str)));
        }

        /// <summary>Keeps a published content window (by its guid) for the room; answers the kept window as JSON.</summary>
        public void PublishContentWindowRequest(PublishedContentWindowData inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Run(SendJsonRequest("contentWindow/publish", inputData, str => inCb?.Invoke(str), str => inErrCb?.Invoke(str)));
        }

        public void UnpublishContentWindowRequest(PublishedContentWindowData inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Run(SendJsonRequest("contentWindow/unpublish", inputData, str => inCb?.Invoke(str), str => inErrCb?.Invoke(str)));
        }

        /// <summary>Locks a published window's decoration: the window as kept (JSON). The sign-in reminder is the app's (not here).</summary>
        public void UpdateContentWindowLockedRequest(UpdateContentWindowLockedInputData inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb, bool inRemindSignIn)
        {
            Run(SendJsonRequest("contentWindow/locked", inputData, str => inCb?.Invoke(str), str => inErrCb?.Invoke(str)));
        }

        public void UpdateContentWindowFlatRequest(UpdateContentWindowFlatInputData inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb, bool inRemindSignIn)
        {
            Run(SendJsonRequest("contentWindow/flat", inputData, str => inCb?.Invoke(str), str => inErrCb?.Invoke(str)));
        }

        public void UpdateContentWindowLockTransformRequest(UpdateContentWindowLockTransformInputData inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb, bool inRemindSignIn)
        {
            Run(SendJsonRequest("contentWindow/lockTransform", inputData, str => inCb?.Invoke(str), str => inErrCb?.Invoke(str)));
        }

        /// <summary>The signed-in user's note storage: bytes uploaded and the limit of their plan.</summary>
        public void GetUploadedSize(Action<GetUploadedSizeResponseData> onSuccess, Action<string> onError)
        {
            NoteRequestData requestData = new NoteRequestData { UserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id };
            Run(SendJsonRequest("note/uploaded-size", requestData, text => onSuccess(JsonUtility.FromJson<GetUploadedSizeResponseData>(text)), onError));
        }

        /// <summary>Stores a note image of the signed-in user; answers the storage after it.</summary>
        public void UploadNoteImage(NoteRequestData requestData, Action<GetUploadedSizeResponseData> onSuccess, Action<string> onError)
        {
            requestData.UserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            Run(SendJsonRequest("note/upload", requestData, text => onSuccess(JsonUtility.FromJson<GetUploadedSizeResponseData>(text)), onError));
        }

        /// <summary>Uploads the app's log for support; answers {ticketNumber}, the ticket it is filed under.</summary>
        public void UploadLogRequest(LogUploadData data, Action<string> onSuccess, Action<string> onError)
        {
            Run(SendJsonRequest("log/upload", data, onSuccess, onError));
        }

        /// <summary>Keeps the signed-in user's saved data on the server.</summary>
        public void SavePersonalDataRequest(PersonalSavedData.ServerData data, Action<string> onSuccess, Action<string> onError)
        {
            Run(SendJsonRequest("personal-data/save", data, onSuccess, onError));
        }

        /// <summary>Adds a model record to the room's content; answers the content with the added record (a RequestRoomDataEvent).</summary>
        public void AddContentRoomMultipleModelDataRequest(UpdateContentRoomData inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Run(SendJsonRequest("content-room/models/add", inputData, str => inCb?.Invoke(str), str => inErrCb?.Invoke(str)));
        }

        public void UpdateContentRoomMultipleModelDataRequest(UpdateContentRoomDataCoOwnerIds inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Run(SendJsonRequest("content-room/models/update", inputData, str => inCb?.Invoke(str), str => inErrCb?.Invoke(str)));
        }

        /// <summary>Removes a model record (by its id) from the room's content; answers the content left.</summary>
        public void RemoveContentRoomMultipleModelDataRequest(UpdateOrRemoveContentRoomModelInput inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Run(SendJsonRequest("content-room/models/remove", inputData, str => inCb?.Invoke(str), str => inErrCb?.Invoke(str)));
        }

        /// <summary>The room's content with its model records (a RequestRoomDataEvent).</summary>
        public void GetContentRoomDataRequest(RetrieveContentRoomData inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Run(SendJsonRequest("content-room", inputData, str => inCb?.Invoke(str), str => inErrCb?.Invoke(str)));
        }

        /// <summary>Removes every model record of the room's content.</summary>
        public void ClearContentRoomDataRequest(RetrieveContentRoomData inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Run(SendJsonRequest("content-room/clear", inputData, str => inCb?.Invoke(str), str => inErrCb?.Invoke(str)));
        }

        /// <summary>The files of the room under a folder.</summary>
        public void GetFileListRequest(FileAndTokenData inputData, Action<FileOpUiEvents.ShowFileListEvent> inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Run(SendJsonRequest("file/list", inputData, str => inCb?.Invoke(JsonUtility.FromJson<FileOpUiEvents.ShowFileListEvent>(str)), str => inErrCb?.Invoke(str)));
        }

        /// <summary>Downloads a file of the room from the web service (by its token); it lands at the data's landingPath.</summary>
        public Coroutine DownloadFileWithTokenRequestEx(FileAndTokenData inputData, FileOpUiEvents.DownloadFileBtnClickEvent downloadData, CallbackDefs.StringDelegate inCb,
            WebRequestDownloadComplete inDataCb, CallbackDefs.StringDelegate inErrCb, int maxDownloadSeconds = 0, bool needToBufferData = true, Action<float> onDownloadProgress = null)
        {
            UnityWebRequest request = new UnityWebRequest(WebServiceUrl.TrimEnd('/') + "/file/download", UnityWebRequest.kHttpVerbPOST);
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(JsonUtility.ToJson(inputData)));
            request.SetRequestHeader("Content-Type", "application/json");
            return Run(Download(request, downloadData, inCb, inDataCb, inErrCb, maxDownloadSeconds, needToBufferData, onDownloadProgress, null));
        }

        /// <summary>Downloads a file by URL, reporting its progress; it lands at tempPath, else at the data's landingPath when one is set.</summary>
        public Coroutine DownloadFromUrl(string url, FileOpUiEvents.DownloadFileBtnClickEvent downloadData, CallbackDefs.StringDelegate inCb, WebRequestDownloadComplete inDataCb,
            CallbackDefs.StringDelegate inErrCb, int maxDownloadSeconds = 0, bool needToBufferData = true, Action<float> onDownloadProgress = null, string tempPath = null)
        {
            return Run(Download(new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET), downloadData, inCb, inDataCb, inErrCb, maxDownloadSeconds, needToBufferData, onDownloadProgress, tempPath));
        }

        /// <summary>Downloads a picture by URL to the temp folder (as inFilename) and decodes it into a texture.</summary>
        public Coroutine DownloadFromUrl(string url, WebRequestDownloadTextureComplete inCb, CallbackDefs.StringDelegate inErrCb, string inFilename)
        {
            string tempFolder = System.IO.Path.Combine(Application.persistentDataPath, "temp");
            System.IO.Directory.CreateDirectory(tempFolder);
            return DownloadFromUrl(url, new FileOpUiEvents.DownloadFileBtnClickEvent(), null, (byte[] data, string path) =>
            {
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(data);
                inCb?.Invoke(texture, path);
            }, inErrCb, 0, true, null, System.IO.Path.Combine(tempFolder, inFilename));
        }

        public void CancelDownloadImmediately(Coroutine download)
        {
            ManagerComponent<WebRequestManager>.Instance.StopCoroutine(download);
        }

        private IEnumerator Download(UnityWebRequest request, FileOpUiEvents.DownloadFileBtnClickEvent downloadData, CallbackDefs.StringDelegate inCb, WebRequestDownloadComplete inDataCb,
            CallbackDefs.StringDelegate inErrCb, int maxDownloadSeconds, bool needToBufferData, Action<float> onDownloadProgress, string tempPath)
        {
            using (request)
            {
                request.downloadHandler = new DownloadHandlerBuffer();
                request.timeout = maxDownloadSeconds;
                UnityWebRequestAsyncOperation operation = request.SendWebRequest();
                while (!operation.isDone)
                {
                    onDownloadProgress?.Invoke(request.downloadProgress);
                    yield return null;
                }
                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError("[VrMeetingWebServiceHelper][Download] " + request.url + ": " + request.error);
                    inErrCb?.Invoke(request.error);
                    yield break;
                }
                onDownloadProgress?.Invoke(1f);
                byte[] data = request.downloadHandler.data;
                string path = tempPath ?? downloadData.landingPath;
                if (!string.IsNullOrEmpty(path))
                {
                    System.IO.File.WriteAllBytes(path, data);
                }
                inCb?.Invoke(path);
                inDataCb?.Invoke(needToBufferData ? data : null, path);
            }
        }

        /// <summary>Keeps a telemetry or BI event at the web service's telemetry route.</summary>
        public void SendTelemetryEventRequest(Telemetry.TelemetryEventData inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Run(SendJsonRequest("telemetry/event", inputData, str => inCb?.Invoke(str), str => inErrCb?.Invoke(str)));
        }

        #region Host control
        /// <summary>The room's host-control status (a HostControlStatusData as JSON).</summary>
        public void GetHostControlDataRequest(GetHostControlInputModel inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Run(SendJsonRequest("hostcontrol/status", inputData, str => inCb?.Invoke(str), str => inErrCb?.Invoke(str)));
        }

        /// <summary>Sets the room's host-control status; the host code must be the room's.</summary>
        public void SetHostControlDataRequest(SetHostControlInputModel inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Run(SendJsonRequest("hostcontrol/status/set", inputData, str => inCb?.Invoke(str), str => inErrCb?.Invoke(str)));
        }

        public void ClearHostControlDataRequest(SetHostControlInputModel inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Run(SendJsonRequest("hostcontrol/status/clear", inputData, str => inCb?.Invoke(str), str => inErrCb?.Invoke(str)));
        }

        public void SetHostControlIndividualUserMute(SetHostControlIndividualInputModel inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            SetHostControlIndividualLock("isMute", inputData, inCb, inErrCb);
        }

        public void SetHostControlIndividualUserLockTeleport(SetHostControlIndividualInputModel inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            SetHostControlIndividualLock("isLockTeleport", inputData, inCb, inErrCb);
        }

        public void SetHostControlIndividualUserLockShare(SetHostControlIndividualInputModel inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            SetHostControlIndividualLock("isLockShare", inputData, inCb, inErrCb);
        }

        public void SetHostControlIndividualUserLockToSeat(SetHostControlIndividualInputModel inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            SetHostControlIndividualLock("isLockToSeat", inputData, inCb, inErrCb);
        }

        public void SetHostControlIndividualUserLockSnapshot(SetHostControlIndividualInputModel inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            SetHostControlIndividualLock("isLockSnapshot", inputData, inCb, inErrCb);
        }

        public void SetHostControlIndividualUserLockDrawingPen(SetHostControlIndividualInputModel inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            SetHostControlIndividualLock("isLockDrawing", inputData, inCb, inErrCb);
        }

        public void SetHostControlIndividualUserLockLaserPen(SetHostControlIndividualInputModel inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            SetHostControlIndividualLock("isLockLaser", inputData, inCb, inErrCb);
        }

        public void SetHostControlIndividualUserLockAnnotation(SetHostControlIndividualInputModel inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            SetHostControlIndividualLock("isLockTeamNote", inputData, inCb, inErrCb);
        }

        public void SetHostControlIndividualUserLockEmoji(SetHostControlIndividualInputModel inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            SetHostControlIndividualLock("isLockEmoji", inputData, inCb, inErrCb);
        }

        /// <summary>Locks or unlocks one function (a HostControlIndividualUserData field) of the members; the host code must be the room's.</summary>
        private void SetHostControlIndividualLock(string lockName, SetHostControlIndividualInputModel inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Run(SendJsonRequest("hostcontrol/individual/" + lockName, inputData, str => inCb?.Invoke(str), str => inErrCb?.Invoke(str)));
        }

        /// <summary>The locks of the members: a JSON array of HostControlIndividualUserData.</summary>
        public void GetHostControlIndividualUserLockStatus(GetHostControleIndividualInputModel inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Run(SendJsonRequest("hostcontrol/individual", inputData, str => inCb?.Invoke(str), str => inErrCb?.Invoke(str)));
        }

        /// <summary>Whether the host code is the room's: "true" or "false".</summary>
        public void CheckHostCodeValidRequest(CheckHostCodeModel inputData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Run(SendJsonRequest("hostcontrol/check_hostcode", inputData, str => inCb?.Invoke(str), str => inErrCb?.Invoke(str)));
        }

        /// <summary>The room's tables as the web service keeps them.</summary>
        public void GetTablesDataRequest(GetMeetingTablesInputModel inputData, Table.TableRequestCallbackDef.GetTablesDataCallback inCb)
        {
            Run(SendJsonRequest("meeting/tables", inputData, str => inCb?.Invoke(str), null));
        }
        #endregion
    }
}
