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

        /// <summary>The file's size in bytes (a HEAD request; -1 when the host does not tell it).</summary>
        public void GetContentLength(string url, Action<long> onLength)
        {
            StartCoroutine(RequestContentLength(url, onLength));
        }

        private IEnumerator RequestContentLength(string url, Action<long> onLength)
        {
            using (UnityWebRequest request = UnityWebRequest.Head(url))
            {
                yield return request.SendWebRequest();
                long length;
                onLength(long.TryParse(request.GetResponseHeader("Content-Length"), out length) ? length : -1);
            }
        }
    }
}
