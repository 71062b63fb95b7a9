using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using CommonComponent;
using VRMeeting.Data;

namespace VRMeeting
{
    /// <summary>
    /// Client of the meeting web service: JSON requests to the service's base URL (a setting).
    /// Its request methods come with the files that call them.
    /// </summary>
    public class VrMeetingWebServiceHelper
    {
        public static string WebServiceUrl { get; set; } = string.Empty;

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
                    onError?.Invoke(request.error);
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
