/*
 * Sends JSON HTTP requests through UnityWebRequest and turns each outcome into response text, a
 * filled response model or an ErrorResponseException. The public Get/Post/Patch/Delete helpers
 * only pick the verb and hand off to SendJsonRequest, which serializes the body. SendJsonRequest
 * then calls SendRequest, which lets the subclass add auth headers, waits on UniTask until the
 * request is done and sorts out failures. Response models are filled in place by JsonUtility. Host
 * URLs come from the static HostNames table, keyed by the server kinds that the current Configs
 * picks.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using FriendGraph.Model;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace FriendGraph
{
    /// <summary>
    /// JSON requests to the FriendGraph servers with the session's auth headers; a failure becomes an ErrorResponseException.
    /// </summary>
    public abstract class AbstractHttpRequestManager
    {
        /// <summary>
        /// Static, so one logger and tag are shared by every subclass and instance; assigning
        /// either changes it for all of them.
        /// </summary>
        protected static ILogger _logger = Debug.unityLogger;
        protected static string _tag = "HttpRequestManager";

        /// <summary>
        /// Base URL of each server kind that Configs chooses (CommunityHost, SyncHost); the start points them at the backend.
        /// </summary>
        public static readonly Dictionary<Configs.BE_HostType, string> HostNames = new Dictionary<Configs.BE_HostType, string>();

        /// <summary>
        /// Read through the FriendGraphManager singleton on every access, so the host properties
        /// follow whatever Configs is current at call time.
        /// </summary>
        private static Configs Configs => Singleton<FriendGraphManager>.Instance.Configs;

        /// <summary>
        /// Looked up on each call; a host kind with no entry in HostNames makes the Dictionary
        /// indexer throw KeyNotFoundException.
        /// </summary>
        public string HostNameCommunity => HostNames[Configs.CommunityHost];

        public string HostNameCommunityBusiness => HostNames[Configs.CommunityHost];

        public string HostNameSync => HostNames[Configs.SyncHost];

        protected abstract void ConfigRequestAuthHeader(ISessionCertification sessionCertification, UnityWebRequest req);

        public Task<T> GetJsonRequest<T>(ISessionCertification sessionCertification, string url, T response, Dictionary<string, string> query = null)
        {
            // A null or empty query leaves the URL untouched. Otherwise each key and value is
            // escaped, so an '&' or '=' inside a value cannot split a pair. For example,
            // {from:"0", size:"20"} becomes url + "?from=0&size=20".
            if (query != null && query.Count > 0)
            {
                url += "?" + string.Join("&", query.Select(pair => UnityWebRequest.EscapeURL(pair.Key) + "=" + UnityWebRequest.EscapeURL(pair.Value)));
            }
            return SendJsonRequest(sessionCertification, UnityWebRequest.kHttpVerbGET, url, null, response);
        }

        public Task PostJsonRequest(ISessionCertification sessionCertification, string url, object body)
        {
            return SendJsonRequest(sessionCertification, UnityWebRequest.kHttpVerbPOST, url, body);
        }

        public Task<T> PostJsonRequestWithResponse<T>(ISessionCertification sessionCertification, string url, object body, T response)
        {
            return SendJsonRequest(sessionCertification, UnityWebRequest.kHttpVerbPOST, url, body, response);
        }

        public Task<T> PatchJsonRequestWithResponse<T>(ISessionCertification sessionCertification, string url, object body, T response)
        {
            return SendJsonRequest(sessionCertification, "PATCH", url, body, response);
        }

        public Task DeleteJsonRequest(ISessionCertification sessionCertification, string url, object body)
        {
            return SendJsonRequest(sessionCertification, UnityWebRequest.kHttpVerbDELETE, url, body);
        }

        public Task<T> DeleteJsonRequestWithResponse<T>(ISessionCertification sessionCertification, string url, object body, T response)
        {
            return SendJsonRequest(sessionCertification, UnityWebRequest.kHttpVerbDELETE, url, body, response);
        }

        /// <summary>Sends the request and fills the response object from the JSON that comes back.</summary>
        protected async Task<T> SendJsonRequest<T>(ISessionCertification sessionCertification, string method, string url, object body, T response)
        {
            // Any failure has already thrown inside the string overload, so only a successful
            // response text reaches the parse.
            string text = await SendJsonRequest(sessionCertification, method, url, body);
            // The caller's response instance is overwritten in place and returned. Fields missing
            // from the JSON keep the values they had when it was constructed.
            JsonUtility.FromJsonOverwrite(text, response);
            return response;
        }

        /// <summary>
        /// Sends the body as JSON and returns the response text; no answer or an answer other than 200 throws.
        /// </summary>
        protected async Task<string> SendJsonRequest(ISessionCertification sessionCertification, string method, string url, object body)
        {
            using (UnityWebRequest req = new UnityWebRequest(url, method))
            {
                if (body != null)
                {
                    // Newtonsoft writes the body because callers pass anonymous objects, which
                    // JsonUtility cannot serialize. A null body sends no upload handler and no
                    // Content-Type.
                    req.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body)));
                    req.SetRequestHeader("Content-Type", "application/json");
                }
                // Awaited inside the using block, so the request is disposed only after
                // SendRequest has read the response text.
                return await SendRequest(sessionCertification, req, null);
            }
        }

        /// <summary>
        /// Sends the request with the auth headers (none for a call without a session), reporting upload progress while
        /// it runs; returns the response text.
        /// </summary>
        protected async Task<string> SendRequest(ISessionCertification sessionCertification, UnityWebRequest req, System.Action<float> onUploadProgress)
        {
            if (sessionCertification != null)
            {
                // Headers are added only when a session is given; a null session sends the request
                // unauthenticated.
                ConfigRequestAuthHeader(sessionCertification, req);
            }
            req.downloadHandler = new DownloadHandlerBuffer();
            _logger.Log(_tag, $"{req.method} {req.url}");
            UnityWebRequestAsyncOperation operation = req.SendWebRequest();
            // The loop runs only when there is a progress callback, and then reports once per
            // frame until the request finishes.
            while (onUploadProgress != null && !operation.isDone)
            {
                onUploadProgress(req.uploadProgress);
                await UniTask.Yield();
            }
            // Covers the case without a callback; with one, the loop has already waited, so this
            // returns at once.
            await UniTask.WaitUntil(() => operation.isDone);
            // A final 1 is always reported, even for a request that is about to throw below.
            onUploadProgress?.Invoke(1f);

            // Only ConnectionError becomes an SDK error with code Timeout. Protocol and
            // data-processing errors fall through to the status-code check.
            if (req.result == UnityWebRequest.Result.ConnectionError)
            {
                ErrorResponseException exception = ErrorResponseException.SDKException(SDKErrorCodes.Timeout, req.error);
                exception.ErrorResponse.Result = req.result;
                throw exception;
            }
            string text = req.downloadHandler.text;
            // Any status other than 200 throws, including other 2xx codes. For example, a 404
            // whose body is {"code":"X","msg":"y"} ends with Code "X" and Msg "y" in place of
            // "404" and req.error.
            if (req.responseCode != 200)
            {
                ErrorResponse error = new ErrorResponse();
                error.errorType = ErrorResponse.ErrorType.BusinessEntity;
                error.Code = req.responseCode.ToString();
                error.Msg = req.error;
                error.Result = req.result;
                if (!string.IsNullOrEmpty(text))
                {
                    // JsonUtility fills only serialized fields, so Result, a property, keeps the
                    // request's result.
                    JsonUtility.FromJsonOverwrite(text, error);
                }
                throw new ErrorResponseException(error);
            }
            return text;
        }
    }
}
