using System;

namespace VRMeeting
{
    /// <summary>
    /// The web service's answer to a sign-in: the account, its access token, the room session and its organisation.
    /// </summary>
    [Serializable]
    public class LoginOutputModel
    {
        public string accountId;

        public string name;

        public string accessToken;

        public string roomId;

        public string token;

        public string customScene;

        /// <summary>The organisation whose room it is (empty for a room of no organisation).</summary>
        public string orgId;

        public bool isHost;
    }
}
