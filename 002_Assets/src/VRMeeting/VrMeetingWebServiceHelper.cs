using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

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
    }
}
