/*
 * Caches head-icon and snapshot URLs per user iri. GetUserAvatarData sends a batch of iris to the
 * web service in a coroutine, parses the JSON reply and stores each entry. The two lookups then
 * answer from that cache without making further requests.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.AddressBook
{
    /// <summary>
    /// The avatar pictures (head icon, snapshot) of address-book users by iri: fetched from the web service, then kept.
    /// </summary>
    public class VRMeetingAddressBookAvatarUrlManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake with no check, so it points at whichever instance woke last.
        /// </summary>
        public static VRMeetingAddressBookAvatarUrlManager instance;

        private readonly Dictionary<string, UserAvatarUrls> avatarUrls = new Dictionary<string, UserAvatarUrls>();

        private void Awake()
        {
            instance = this;
        }

        public void GetUserAvatarData(List<string> iris, Action onCompleted, Action<string> onFailed)
        {
            Debug.Log("[VRMeetingAddressBookAvatarUrlManager][GetUserAvatarData] Users: " + iris.Count);
            UserAvatarUrlsInput input = new UserAvatarUrlsInput { iris = iris };
            StartCoroutine(new VrMeetingWebServiceHelper().GetUserAvatarUrlsRequest(input, (string inStr) =>
            {
                // The reply is parsed as an object whose avatars array holds one entry per user,
                // which is the shape JsonUtility can read.
                foreach (UserAvatarUrls urls in JsonUtility.FromJson<UserAvatarUrlsList>(inStr).avatars)
                {
                    // A later reply overwrites an iri's earlier entry, and entries are never
                    // removed, so the cache only grows.
                    avatarUrls[urls.iri] = urls;
                }
                onCompleted?.Invoke();
            }, onFailed));
        }

        public string GetUserAvatarHeadIconUrlByIri(string iri)
        {
            // A null iri returns null instead of reaching TryGetValue, which would throw on a null
            // key; an iri that was never fetched also gives null.
            return iri != null && avatarUrls.TryGetValue(iri, out UserAvatarUrls urls) ? urls.headIconUrl : null;
        }

        public string GetUserAvatarSnapshotUrlByIri(string iri)
        {
            return iri != null && avatarUrls.TryGetValue(iri, out UserAvatarUrls urls) ? urls.snapshotUrl : null;
        }

        [Serializable]
        public class UserAvatarUrlsInput
        {
            public List<string> iris;
        }

        [Serializable]
        public class UserAvatarUrls
        {
            public string iri;
            public string headIconUrl;
            public string snapshotUrl;
        }

        [Serializable]
        private class UserAvatarUrlsList
        {
            public List<UserAvatarUrls> avatars = new List<UserAvatarUrls>();
        }
    }
}
