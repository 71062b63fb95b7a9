using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// The signed-in BRARIBEX account: its id and access token, as the sign-in leaves them for the app's services.
    /// </summary>
    public class SocialManager : MonoBehaviour
    {
        public static SocialManager instance;

        private string loggedAccountId = string.Empty;

        private string accessToken = string.Empty;

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public void SetLoggedAccount(string accountId, string token)
        {
            Debug.Log("[SocialManager][SetLoggedAccount] " + VRMeeting.SyncStringUtils.GetHideString(accountId, 3));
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

        public bool IsSignInAccount(string accountId)
        {
            return !string.IsNullOrEmpty(accountId) && accountId == loggedAccountId;
        }
    }
}
