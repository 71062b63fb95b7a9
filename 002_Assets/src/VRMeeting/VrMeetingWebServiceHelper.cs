using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using CommonComponent;
using VRMeeting.Data;
using VRMeeting.Events.UI;

namespace VRMeeting
{
    /// <summary>
    /// Client of the meeting web service: JSON requests to the service's base URL (a setting).
    /// Its request methods come with the files that call them.
    /// </summary>
    public class VrMeetingWebServiceHelper
    {
        public static string WebServiceUrl { get; set; } = string.Empty;

        /// <summary>Signs the user in to a room: the reply is a LoginOutputModel, a refusal an error code.</summary>
        public IEnumerator LoginRequest(LoginInputModel data, Action<string> onSuccess, Action<string> onError)
        {
            return SendJsonRequest("login", data, onSuccess, onError);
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

        /// <summary>Downloads a file by URL; it lands at the data's landingPath when one is set.</summary>
        public Coroutine DownloadFromUrl(string url, FileOpUiEvents.DownloadFileBtnClickEvent downloadData, CallbackDefs.StringDelegate inCb, WebRequestDownloadComplete inDataCb, CallbackDefs.StringDelegate inErrCb)
        {
            return Run(Download(url, downloadData, inCb, inDataCb, inErrCb));
        }

        private IEnumerator Download(string url, FileOpUiEvents.DownloadFileBtnClickEvent downloadData, CallbackDefs.StringDelegate inCb, WebRequestDownloadComplete inDataCb, CallbackDefs.StringDelegate inErrCb)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();
                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError("[VrMeetingWebServiceHelper][DownloadFromUrl] " + url + ": " + request.error);
                    inErrCb?.Invoke(request.error);
                    yield break;
                }
                byte[] data = request.downloadHandler.data;
                string path = string.IsNullOrEmpty(downloadData.landingPath) ? url : downloadData.landingPath;
                if (!string.IsNullOrEmpty(downloadData.landingPath))
                {
                    System.IO.File.WriteAllBytes(downloadData.landingPath, data);
                }
                inCb?.Invoke(path);
                inDataCb?.Invoke(data, path);
            }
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
    }
}
