/*
 * Holds the signed-in account id and its access token on the one live instance, which is reached
 * through the static field. Both values stay empty until SetSignInAccount is called.
 */
using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// The signed-in account: its id and the access token the social and business services take.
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
            // Clears the static only if it still points here, so destroying an older copy leaves a
            // newer instance in place.
            if (instance == this)
            {
                instance = null;
            }
        }

        public void SetSignInAccount(string accountId, string token)
        {
            // Only the account id goes to the log, not the token.
            Debug.Log("[SocialManager][SetSignInAccount] " + accountId);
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
            // Returns false whenever nothing is signed in, even when accountId is also empty.
            return !string.IsNullOrEmpty(loggedAccountId) && loggedAccountId == accountId;
        }
    }
}
