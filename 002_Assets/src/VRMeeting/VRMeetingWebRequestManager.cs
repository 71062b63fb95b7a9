using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace VRMeeting
{
    /// <summary>
    /// The meeting's WebRequestManager: the blob service's area nearest the user (a setting) and the size of a file by URL.
    /// </summary>
    public class VRMeetingWebRequestManager : WebRequestManager
    {
        [SerializeField]
        private string fastAreaKey = string.Empty;

        public string GetFastAreaKey()
        {
            return fastAreaKey;
        }

        /// <summary>The file's size in bytes (the total of a request for its first byte; -1 when the host does not tell it).</summary>
        public void GetContentLength(string url, Action<long> onLength)
        {
            StartCoroutine(RequestContentLength(url, onLength));
        }

        private IEnumerator RequestContentLength(string url, Action<long> onLength)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                request.SetRequestHeader("Range", "bytes=0-0");
                yield return request.SendWebRequest();
                string range = request.GetResponseHeader("Content-Range");
                long length;
                onLength(null != range && long.TryParse(range.Substring(range.LastIndexOf('/') + 1), out length) ? length : -1);
            }
        }
    }
}
