using System;

namespace VRMeeting
{
    /// <summary>
    /// The web service's answer to a sign-in: the account, its access token and the room session.
    /// </summary>
    [Serializable]
    public class LoginOutputModel
    {
        public string accountId;

        public string name;

        public string accessToken;

        public string roomId;

        public string token;


        public bool isHost;

        /// <summary>The room's host code, given to its host.</summary>
        public string hostCode;

        /// <summary>The account's plan.</summary>
        public ESyncPaidType paidType;
    }
}
