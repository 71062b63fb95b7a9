/*
 * Request manager for the community-business service. It stamps the account ID and token headers
 * on each UnityWebRequest and adds an internal call that creates the service user with its initial
 * settings.
 */
using System.Threading.Tasks;
using FriendGraph.Model;
using UnityEngine.Networking;


namespace FriendGraph.Business
{
    public class BusinessHttpRequestsManagerImp : AbstractHttpRequestManager
    {
        /// <summary>
        /// Each value is passed to its Utility check before being written. The account ID goes into
        /// X-BRARIBEX-Account-Id and the token into AuthKey.
        /// </summary>
        protected override void ConfigRequestAuthHeader(ISessionCertification sessionCertification, UnityWebRequest req)
        {
            string accountID = sessionCertification.AccountID;
            Utility.CheckAccountID(accountID);
            req.SetRequestHeader("X-BRARIBEX-Account-Id", accountID);
            string braribexToken = sessionCertification.BRARIBEXToken;
            Utility.CheckBRARIBEXToken(braribexToken);
            req.SetRequestHeader("AuthKey", braribexToken);
        }

        /// <summary>
        /// Returns the Task directly and takes the certification explicitly, without a session. It
        /// posts all nine settings in one body and parses the reply as UserStatus.
        /// </summary>
        internal async Task<UserStatus> CreateUser(ISessionCertification sessionCertification, string name,string preferredUsername, string summary, 
            bool searchable, bool showOnlineLocation, bool showOnlineStatus, bool listFriend, bool uploadAccept,bool messageNotification)
        {
            string url = HostNameCommunityBusiness + $"/api/community-business/v1/braribex/user";
            var requestData = new
            {
                listFriend=listFriend,
                messageNotification=messageNotification,
                uploadAccept=uploadAccept,
                name = name,
                preferredUsername = preferredUsername,
                searchable = searchable,
                showOnlineLocation = showOnlineLocation,
                showOnlineStatus = showOnlineStatus,
                summary = summary
            };
            return await PostJsonRequestWithResponse(sessionCertification, url, requestData,new UserStatus());
        }
    }
}
