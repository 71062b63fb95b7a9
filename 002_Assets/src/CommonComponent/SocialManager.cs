using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// The signed-in account: its id and the access token its services are called with.
    /// </summary>
    public class SocialManager : MonoBehaviour
    {
        public static SocialManager instance;

        private string loggedAccountId;
        private string accessToken;

        private void Awake()
        {
            instance = this;
        }

        public void SetSignInAccount(string accountId, string token)
        {
            Debug.Log("[SocialManager][SetSignInAccount] " + VRMeeting.SyncStringUtils.GetHideString(accountId, 3));
            loggedAccountId = accountId;
            accessToken = token;
        }

        public string GetLoggedAccountId()
        {
            return loggedAccountId;
        }

        public string GetAccessToken()
        {
            return accessToken;
        }
    }
}
