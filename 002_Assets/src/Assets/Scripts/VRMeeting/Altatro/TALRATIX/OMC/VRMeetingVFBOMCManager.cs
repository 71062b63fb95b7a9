/*
 * Wraps the portal's REST API for the meeting app and runs each call as a background UniTask that
 * takes callbacks. Each public method logs, then hands a lambda to StartAsyncTask or
 * StartAsyncTaskWithRequestIndex. The lambda awaits a private async twin, which appends an
 * endpoint name to GetOMCHostPath, serializes a body with Newtonsoft.Json, and posts it through
 * PostJsonRequest, DoJsonRequest and DoWebRequest. The reply text is then loaded into a response
 * object with JsonUtility. A non-success reply becomes an ErrorResponseException, which the task
 * runners either retry once a second or pass to onFailed. Usage events use the same server
 * authority with a separate path and the token given to SetServiceToken, and they are sent only as
 * far as the user's tracking setting allows.
 */
using System.Collections.Generic;
using System.Text;

using UnityEngine;
using UnityEngine.Networking;

using Cysharp.Threading.Tasks;
using static Cysharp.Threading.Tasks.UnityAsyncExtensions;

using VRMeeting.Altatro.TALRATIX.OMC;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// State shared by every request: hostUrlFromConfigFile picks the API base, serviceToken
    /// authorizes usage events, and currentOMCDomain caches the host name that
    /// GetResourceUsageServerConfig compares against.
    /// </summary>
    public class VRMeetingVFBOMCManager : CommonComponent.ManagerComponent<VRMeetingVFBOMCManager>
    {
        /// <summary>
        /// StreamingAssets text file read once from Awake; its JSON holds a list of server sets
        /// plus the name of the active location, which LoadServerLocationConfigFile uses to pick
        /// omcUrl.
        /// </summary>
        private const string SERVER_LOCATION_CONFIG = "ServerLocationConfig.txt";
        /// <summary>
        /// Stays null unless the config loader finds a matching server set; while null or empty,
        /// GetOMCHostPath and GetOMCDomain fall back to HostName.
        /// </summary>
        private string hostUrlFromConfigFile; // Format: (https:// || http://) + HOST (IP or Domain)
        /// <summary>
        /// Counts retries after the first attempt. With the fixed one-second delay, a request that
        /// keeps failing with a retryable error runs 11 times in total, about 10 s of waiting plus
        /// request time, before onFailed fires once.
        /// </summary>
        private const int maxRetryCount = 10;
        /// <summary>
        /// Every base URL here is joined to endpoint names by plain string concatenation, so each
        /// one has to end with a slash or the path segments run together.
        /// </summary>
        protected const string _DEV_Host = "https://203.0.113.10:3001/"; // Don't miss the '/' at the end.
        protected const string _STG_Host = "https://www-stage.omc-portal.example/business/admin_console/api/v1/";
        protected const string _PRD_Host = "https://www.omc-portal.example/business/admin_console/api/v1/";


        // China http config
        protected const string _STG_CN_Host = "https://www-stage.omc-portal-cn.example/business/admin_console/api/v1/";
        protected const string _PRD_CN_Host = "https://www.omc-portal-cn.example/business/admin_console/api/v1/";
        protected const string _PRD_CN_TRIAL_Host = "https://business-trial.omc-portal-cn.example/business/admin_console/api/v1/";

        // OVR metrics service host config
        protected const string _STG_RESOURCE_USAGE_Host = "https://www-stage.omc-portal.example/business/admin_console/priv/v1/";
        /// <summary>
        /// The resource-usage hosts are only read by GetResourceUsageServerConfig, which compares
        /// their host part alone; their paths and schemes play no role there.
        /// </summary>
        protected const string _PRD_RESOURCE_USAGE_Host = "https://www.omc-portal.example/business/admin_console/priv/v1/";
        protected const string _PRD_TRIAL_RESOURCE_USAGE_Host = "https://business-trial.omc-portal.example/business/admin_console/priv/v1/";
        // China OVR metrics service host config
        protected const string _STG_CN_RESOURCE_USAGE_Host = "https://www-stage.omc-portal-cn.example/business/admin_console/priv/v1/";
        protected const string _PRD_CN_RESOURCE_USAGE_Host = "https://www.omc-portal-cn.example/business/admin_console/priv/v1/";
        protected const string _PRD_CN_TRIAL_RESOURCE_USAGE_Host = "https://business-trial.omc-portal-cn.example/business/admin_console/priv/v1/";
        /// <summary>
        /// Appended after the scheme, host and port of whichever API host is active. Usage events
        /// therefore go to this fixed path on the same server as the user API.
        /// </summary>
        protected const string _RESOURCE_USAGE_API_PATH = "/business/admin_console/priv/v1/";

        /// <summary>
        /// Given through SetServiceToken and sent as AuthKey only on usage-event requests; while it
        /// is empty those requests go out with no AuthKey header.
        /// </summary>
        private string serviceToken;
        /// <summary>
        /// Filled the first time GetOMCDomain runs and returned as-is afterwards, so later changes
        /// to hostUrlFromConfigFile do not change the cached value.
        /// </summary>
        private string currentOMCDomain;
        /// <summary>
        /// Built-in fallback base URL; GetOMCHostPath and GetOMCDomain use it whenever no config
        /// file override has been stored.
        /// </summary>
        public string HostName
        {
            get
            {
                return _PRD_Host;
            }
        }

        /// <summary>
        /// Starts the config load when Unity initializes the component, so an override can replace
        /// the built-in host before later calls build URLs.
        /// </summary>
        private void Awake()
        {
            LoadServerLocationConfigFile();
        }

        /// <summary>
        /// The public methods return at once; the result arrives on onCompleted only after a
        /// successful attempt, and onFailed receives the final ErrorResponse once retries stop.
        /// needOrgImage is passed through to the query string.
        /// </summary>
        public void GetMe(TalratixOmcCompletedCallback<TalratixUserInfoMe> onCompleted, TalratixOmcFailedCallback onFailed, bool needOrgImage = false)
        {
            Debug.Log("[VRMeetingVFBOMCManager][GetMe]");
            // The whole lambda is what gets retried, so a failed attempt re-runs the private
            // method from scratch, and onCompleted is reached only by an attempt that did not
            // throw.
            StartAsyncTask(async () =>
            {
                TalratixUserInfoMe ret = await GetMe(needOrgImage);
                if (null != onCompleted) onCompleted(ret);
                Debug.Log("[VRMeetingVFBOMCManager][GetMe] onCompleted called.");
            }, onFailed);
        }
        /// <summary>
        /// bool.ToString yields "True" or "False", so it is lowercased: needOrgImage true gives the
        /// endpoint "user/me?needimage=true". The body is empty, so DoJsonRequest attaches no
        /// upload handler.
        /// </summary>
        private async UniTask<TalratixUserInfoMe> GetMe(bool needOrgImage = false)
        {
            string apiName = "user/me?needimage=" + needOrgImage.ToString().ToLower();
            string apiUrl = GetOMCHostPath() + apiName;
            string resStr = await PostJsonRequest(apiUrl, "", true);
            TalratixUserInfoMe ret = new TalratixUserInfoMe();
            // FromJsonOverwrite sets only fields whose names match keys in the reply; fields the
            // reply omits keep the values of the fresh instance. Only ErrorResponseException is
            // caught by the task runners, so a parse exception here is not retried and does not
            // reach onFailed.
            JsonUtility.FromJsonOverwrite(resStr, ret);
            return ret;
        }


        public void UpdateSelfName(string name, TalratixOmcCompletedCallback<TalratixResponse> onCompleted, TalratixOmcFailedCallback onFailed)
        {
            Debug.Log("[VRMeetingVFBOMCManager][UpdateSelfName]");
            StartAsyncTask(async () =>
            {
                TalratixResponse ret = await UpdateSelfName(name);
                if (null != onCompleted) onCompleted(ret);
                Debug.Log("[VRMeetingVFBOMCManager][GetMe] onCompleted called.");
            }, onFailed);
        }
        private async UniTask<TalratixResponse> UpdateSelfName(string newName)
        {
            string apiName = "user/update_name/";
            string apiUrl = GetOMCHostPath() + apiName;
            // The new name travels inside a UserUpdateName wrapper whose JSON field names come
            // from that type; Indented formatting only adds whitespace to the body.
            string jsonPost = Newtonsoft.Json.JsonConvert.SerializeObject(new UserUpdateName<string>(newName), Newtonsoft.Json.Formatting.Indented);
            string resStr = await PostJsonRequest(apiUrl, jsonPost, true);
            TalratixResponse ret = new TalratixResponse();
            JsonUtility.FromJsonOverwrite(resStr, ret);
            return ret;
        }

        public void GetUserSpaces(string acc_id, TalratixOmcCompletedCallback<TalratixUserSpaceInfos> onCompleted, TalratixOmcFailedCallback onFailed)
        {
            Debug.Log("[VRMeetingVFBOMCManager][GetUserSpaces] Account id: " + SyncStringUtils.GetHideString(acc_id, 3));
            StartAsyncTask(async () =>
            {
                TalratixUserSpaceInfos ret = await GetUserSpaces(acc_id);
                if (null != onCompleted) onCompleted(ret);
                Debug.Log("[VRMeetingVFBOMCManager][GetUserSpaces] onCompleted called.");
            }, onFailed);
        }
        /// <summary>
        /// The account id goes in the JSON body, not the URL, so the endpoint name stays fixed for
        /// every account.
        /// </summary>
        private async UniTask<TalratixUserSpaceInfos> GetUserSpaces(string accId)
        {
            string apiName = "user/spaces/";
            string apiUrl = GetOMCHostPath() + apiName;
            string jsonPost = Newtonsoft.Json.JsonConvert.SerializeObject(new AccountId<string>(accId), Newtonsoft.Json.Formatting.Indented);
            string resStr = await PostJsonRequest(apiUrl, jsonPost, true);
            TalratixUserSpaceInfos ret = new TalratixUserSpaceInfos();
            JsonUtility.FromJsonOverwrite(resStr, ret);
            return ret;
        }


        public void GetUserBuildings(string acc_id, TalratixOmcCompletedCallback<TalratixUserBuildingInfos> onCompleted, TalratixOmcFailedCallback onFailed)
        {
            Debug.Log("[VRMeetingVFBOMCManager][GetUserBuildings] Account id: " + SyncStringUtils.GetHideString(acc_id, 3));
            StartAsyncTask(async () =>
            {
                TalratixUserBuildingInfos ret = await GetUserBuildings(acc_id);
                if (null != onCompleted) onCompleted(ret);
                Debug.Log("[VRMeetingVFBOMCManager][GetUserBuildings] onCompleted called.");
            }, onFailed);
        }
        private async UniTask<TalratixUserBuildingInfos> GetUserBuildings(string accId)
        {
            string apiName = "user/buildings/";
            string apiUrl = GetOMCHostPath() + apiName;
            string jsonPost = Newtonsoft.Json.JsonConvert.SerializeObject(new AccountId<string>(accId), Newtonsoft.Json.Formatting.Indented);
            string resStr = await PostJsonRequest(apiUrl, jsonPost, true);
            TalratixUserBuildingInfos ret = new TalratixUserBuildingInfos();
            JsonUtility.FromJsonOverwrite(resStr, ret);
            // The Count is read right after the overwrite, so this line expects the reply to have
            // produced a buildings list on the result.
            Debug.Log("[VRMeetingVFBOMCManager][GetUserBuildings] building Count: " + ret.buildings.Count);
            return ret;
        }

        /// <summary>
        /// is_building is forwarded in the body together with both ids, so one endpoint answers for
        /// either kind of place.
        /// </summary>
        public void IsUserSpaceMember(string acc_id, string space_id, bool is_building, TalratixOmcCompletedCallback<TalratixUserIsSpaceMember> onCompleted, TalratixOmcFailedCallback onFailed)
        {
            Debug.Log("[VRMeetingVFBOMCManager][IsUserSpaceMember] Account id: " + SyncStringUtils.GetHideString(acc_id, 3));
            StartAsyncTask(async () =>
            {
                TalratixUserIsSpaceMember ret = await IsUserSpaceMember(acc_id, space_id, is_building);
                if (null != onCompleted) onCompleted(ret);
                Debug.Log("[VRMeetingVFBOMCManager][IsUserSpaceMember] onCompleted called.");
            }, onFailed);
        }
        private async UniTask<TalratixUserIsSpaceMember> IsUserSpaceMember(string accId, string spaceId, bool isBuilding)
        {
            string apiName = "user/is_space_member/";
            string apiUrl = GetOMCHostPath() + apiName;
            // The wrapper's three type arguments match the three values in order: account id,
            // space id and the building flag.
            string jsonPost = Newtonsoft.Json.JsonConvert.SerializeObject(new AccountIdAndSpaceId<string, string, bool>(accId, spaceId, isBuilding), Newtonsoft.Json.Formatting.Indented);
            string resStr = await PostJsonRequest(apiUrl, jsonPost, true);
            TalratixUserIsSpaceMember ret = new TalratixUserIsSpaceMember();
            JsonUtility.FromJsonOverwrite(resStr, ret);
            return ret;
        }

        public void GetUserInfoByEmail(string email, TalratixOmcCompletedCallback<TalratixUserInfosByEmail> onCompleted, TalratixOmcFailedCallback onFailed, bool needOrgImage = false)
        {
            Debug.Log("[VRMeetingVFBOMCManager][GetUserInfoByEmail] Email: " + SyncStringUtils.GetHideString(email, 3));
            StartAsyncTask(async () =>
            {
                TalratixUserInfosByEmail ret = await GetUserInfoByEmail(email, needOrgImage);
                if (null != onCompleted) onCompleted(ret);
                Debug.Log("[VRMeetingVFBOMCManager][GetUserInfoByEmail] onCompleted called.");
            }, onFailed);
        }
        /// <summary>
        /// The email goes in the body and only the image flag goes in the query string, lowercased
        /// the same way as in GetMe.
        /// </summary>
        private async UniTask<TalratixUserInfosByEmail> GetUserInfoByEmail(string email, bool needOrgImage = false)
        {
            string apiName = "user/info_bymail?needimage=" + needOrgImage.ToString().ToLower();
            string apiUrl = GetOMCHostPath() + apiName;
            string jsonPost = Newtonsoft.Json.JsonConvert.SerializeObject(new Email<string>(email), Newtonsoft.Json.Formatting.Indented);
            string resStr = await PostJsonRequest(apiUrl, jsonPost, true);
            TalratixUserInfosByEmail ret = new TalratixUserInfosByEmail();
            JsonUtility.FromJsonOverwrite(resStr, ret);
            return ret;
        }


        /// <summary>
        /// Takes several ids at once: the whole array is serialized into one
        /// AccountId&lt;string[]&gt; body, so one request returns info for every listed account.
        /// </summary>
        public void GetUserInfoByAccountId(string[] acc_id, TalratixOmcCompletedCallback<TalratixUserInfos> onCompleted, TalratixOmcFailedCallback onFailed, bool needOrgImage = false)
        {
            Debug.Log("[VRMeetingVFBOMCManager][GetUserInfoByAccountId]");
            StartAsyncTask(async () =>
            {
                TalratixUserInfos ret = await GetUserInfoByAccountId(acc_id, needOrgImage);
                if (null != onCompleted) onCompleted(ret);
                Debug.Log("[VRMeetingVFBOMCManager][GetUserInfoByAccountId] onCompleted called.");
            }, onFailed);
        }
        private async UniTask<TalratixUserInfos> GetUserInfoByAccountId(string[] accIds, bool needOrgImage = false)
        {
            string apiName = "user/info_byaccid?needimage=" + needOrgImage.ToString().ToLower();
            string apiUrl = GetOMCHostPath() + apiName;
            string jsonPost = Newtonsoft.Json.JsonConvert.SerializeObject(new AccountId<string[]>(accIds), Newtonsoft.Json.Formatting.Indented);
            string resStr = await PostJsonRequest(apiUrl, jsonPost, true);
            TalratixUserInfos ret = new TalratixUserInfos();
            JsonUtility.FromJsonOverwrite(resStr, ret);
            return ret;
        }


        public void SetUserAgreeLegal(TalratixOmcCompletedCallback<TalratixResponse> onCompleted, TalratixOmcFailedCallback onFailed)
        {
            Debug.Log("[VRMeetingVFBOMCManager][SetUserAgreeLegal]");
            StartAsyncTask(async () =>
            {
                TalratixResponse ret = await SetUserAgreeLegal();
                if (null != onCompleted) onCompleted(ret);
                Debug.Log("[VRMeetingVFBOMCManager][SetUserAgreeLegal] onCompleted called.");
            }, onFailed);
        }
        /// <summary>
        /// Posts an empty body; the server identifies the user only through the AuthKey header set
        /// by ConfigRequestAuthHeader.
        /// </summary>
        private async UniTask<TalratixResponse> SetUserAgreeLegal()
        {
            string apiName = "user/agree_la/";
            string apiUrl = GetOMCHostPath() + apiName;
            string jsonPost = "";
            string resStr = await PostJsonRequest(apiUrl, jsonPost, true);
            TalratixResponse ret = new TalratixResponse();
            JsonUtility.FromJsonOverwrite(resStr, ret);
            return ret;
        }


        /// <summary>
        /// agree is checked before any network work: 0 and 1 pass, and any other value such as 2 or
        /// -1 calls onFailed synchronously with Msg "Invalid value", so onCompleted never runs.
        /// </summary>
        public void SetUserDataCollect(int agree, TalratixOmcCompletedCallback<TalratixResponse> onCompleted, TalratixOmcFailedCallback onFailed)
        {
            Debug.Log("[VRMeetingVFBOMCManager][SetUserDataCollect]");
            if (agree < 0 || agree > 1)
            {
                Debug.LogError("[VRMeetingVFBOMCManager][SetUserDataCollect] Invalid value.");
                // Only Msg is filled on this local error; Code and Result keep the defaults of a
                // new ErrorResponse, since no request was made.
                ErrorResponse er = new ErrorResponse();
                er.Msg = "Invalid value";
                if (null != onFailed) onFailed(er);
                return;
            }
            StartAsyncTask(async () =>
            {
                TalratixResponse ret = await SetUserDataCollect(agree);
                if (null != onCompleted) onCompleted(ret);
                Debug.Log("[VRMeetingVFBOMCManager][SetUserDataCollect] onCompleted called.");
            }, onFailed);
        }
        private async UniTask<TalratixResponse> SetUserDataCollect(int agree)
        {
            string apiName = "user/set_data_collect/";
            string apiUrl = GetOMCHostPath() + apiName;
            // The body names the setting key and its 0 or 1 value through UserDataCollectSetting.
            string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(new UserDataCollectSetting<string, int>("application_usage_tracking", agree), Newtonsoft.Json.Formatting.Indented);
            // Wrapping turns the single object into a one-element JSON array; a body of {...} is
            // posted as [{...}].
            jsonString = "[" + jsonString + "]"; // Add to JSON array
            string resStr = await PostJsonRequest(apiUrl, jsonString, true);
            TalratixResponse ret = new TalratixResponse();
            JsonUtility.FromJsonOverwrite(resStr, ret);
            return ret;
        }



        public void GetUserDataCollect(TalratixOmcCompletedCallback<TalratixUserDataCollectSetting[]> onCompleted, TalratixOmcFailedCallback onFailed)
        {
            Debug.Log("[VRMeetingVFBOMCManager][GetUserDataCollect]");
            StartAsyncTask(async () =>
            {
                TalratixUserDataCollectSetting[] ret = await GetUserDataCollect();
                if (null != onCompleted) onCompleted(ret);
                Debug.Log("[VRMeetingVFBOMCManager][GetUserDataCollect] onCompleted called.");
            }, onFailed);
        }
        private async UniTask<TalratixUserDataCollectSetting[]> GetUserDataCollect()
        {
            string apiName = "user/get_data_collect/";
            string apiUrl = GetOMCHostPath() + apiName;
            string jsonPost = "";
            string resStr = await PostJsonRequest(apiUrl, jsonPost, true);
            // The reply is a top-level JSON array, which JsonUtility cannot read directly, so
            // GetJsonArray wraps it before parsing.
            return GetJsonArray<TalratixUserDataCollectSetting>(resStr);
        }


        public void GetOrgInfo(string org_id, TalratixOmcCompletedCallback<TalratixOrgInfo> onCompleted, TalratixOmcFailedCallback onFailed)
        {
            Debug.Log("[VRMeetingVFBOMCManager][GetOrgInfo] Org id: " + SyncStringUtils.GetHideString(org_id, 3));
            StartAsyncTask(async () =>
            {
                TalratixOrgInfo ret = await GetOrgInfo(org_id);
                if (null != onCompleted) onCompleted(ret);
                Debug.Log("[VRMeetingVFBOMCManager][GetOrgInfo] onCompleted called.");
            }, onFailed);
        }
        private async UniTask<TalratixOrgInfo> GetOrgInfo(string orgId)
        {
            string apiName = "org/info/";
            string apiUrl = GetOMCHostPath() + apiName;
            string jsonPost = Newtonsoft.Json.JsonConvert.SerializeObject(new OrgId<string>(orgId), Newtonsoft.Json.Formatting.Indented);
            string resStr = await PostJsonRequest(apiUrl, jsonPost, true);
            TalratixOrgInfo ret = new TalratixOrgInfo();
            JsonUtility.FromJsonOverwrite(resStr, ret);
            return ret;
        }


        /// <summary>
        /// Same as GetOrgInfo but for the member list of the organization; the org id is masked in
        /// the log.
        /// </summary>
        public void GetOrgMembers(string org_id, TalratixOmcCompletedCallback<TalratixOrgMembers> onCompleted, TalratixOmcFailedCallback onFailed)
        {
            Debug.Log("[VRMeetingVFBOMCManager][GetOrgMembers] Org id: " + SyncStringUtils.GetHideString(org_id, 3));
            StartAsyncTask(async () =>
            {
                TalratixOrgMembers ret = await GetOrgMembers(org_id);
                if (null != onCompleted) onCompleted(ret);
                Debug.Log("[VRMeetingVFBOMCManager][GetOrgMembers] onCompleted called.");
            }, onFailed);
        }
        private async UniTask<TalratixOrgMembers> GetOrgMembers(string orgId)
        {
            string apiName = "org/members/";
            string apiUrl = GetOMCHostPath() + apiName;
            string jsonPost = Newtonsoft.Json.JsonConvert.SerializeObject(new OrgId<string>(orgId), Newtonsoft.Json.Formatting.Indented);
            string resStr = await PostJsonRequest(apiUrl, jsonPost, true);
            TalratixOrgMembers ret = new TalratixOrgMembers();
            JsonUtility.FromJsonOverwrite(resStr, ret);
            return ret;
        }


        public void GetOrgMember(string org_id, string acc_id, TalratixOmcCompletedCallback<TalratixOrgMember> onCompleted, TalratixOmcFailedCallback onFailed)
        {
            Debug.Log("[VRMeetingVFBOMCManager][GetOrgMember] Org id: " + SyncStringUtils.GetHideString(org_id, 3) + " Acc id: " + SyncStringUtils.GetHideString(acc_id, 3));
            StartAsyncTask(async () =>
            {
                TalratixOrgMember ret = await GetOrgMember(org_id, acc_id);
                if (null != onCompleted) onCompleted(ret);
                Debug.Log("[VRMeetingVFBOMCManager][GetOrgMember] onCompleted called.");
            }, onFailed);
        }
        /// <summary>
        /// The public method takes the org id first, but the wrapper constructor receives the
        /// account id first; keep this order if either signature changes.
        /// </summary>
        private async UniTask<TalratixOrgMember> GetOrgMember(string orgId, string accId)
        {
            string apiName = "org/member/";
            string apiUrl = GetOMCHostPath() + apiName;
            string jsonPost = Newtonsoft.Json.JsonConvert.SerializeObject(new AccountIdAndOrgId<string, string>(accId, orgId), Newtonsoft.Json.Formatting.Indented);
            string resStr = await PostJsonRequest(apiUrl, jsonPost, true);
            TalratixOrgMember ret = new TalratixOrgMember();
            JsonUtility.FromJsonOverwrite(resStr, ret);
            return ret;
        }

        /// <summary>
        /// Space ids and building ids have their own wrapper types, so each endpoint gets the JSON
        /// key its wrapper defines.
        /// </summary>
        public void GetSpaceMembers(string space_id, TalratixOmcCompletedCallback<TalratixSpaceMembers> onCompleted, TalratixOmcFailedCallback onFailed)
        {
            Debug.Log("[VRMeetingVFBOMCManager][GetSpaceMembers] space id: " + SyncStringUtils.GetHideString(space_id, 3));
            StartAsyncTask(async () =>
            {
                TalratixSpaceMembers ret = await GetSpaceMembers(space_id);
                if (null != onCompleted) onCompleted(ret);
                Debug.Log("[VRMeetingVFBOMCManager][GetSpaceMembers] onCompleted called.");
            }, onFailed);
        }
        private async UniTask<TalratixSpaceMembers> GetSpaceMembers(string spaceId)
        {
            string apiName = "space/members/";
            string apiUrl = GetOMCHostPath() + apiName;
            string jsonPost = Newtonsoft.Json.JsonConvert.SerializeObject(new SpaceId<string>(spaceId), Newtonsoft.Json.Formatting.Indented);
            string resStr = await PostJsonRequest(apiUrl, jsonPost, true);
            TalratixSpaceMembers ret = new TalratixSpaceMembers();
            JsonUtility.FromJsonOverwrite(resStr, ret);
            return ret;
        }


        public void GetSpaceInfo(string space_id, TalratixOmcCompletedCallback<TalratixSpaceInfo> onCompleted, TalratixOmcFailedCallback onFailed)
        {
            Debug.Log("[VRMeetingVFBOMCManager][GetSpaceInfo] space id: " + SyncStringUtils.GetHideString(space_id, 3));
            StartAsyncTask(async () =>
            {
                TalratixSpaceInfo ret = await GetSpaceInfo(space_id);
                if (null != onCompleted) onCompleted(ret);
                Debug.Log("[VRMeetingVFBOMCManager][GetSpaceInfo] onCompleted called.");
            }, onFailed);
        }
        /// <summary>
        /// Picks between two endpoints based on the signed-in user's cached profile. A profile with
        /// an empty OrgId switches to "space/". If UsersData, Me or Profile is null, the test fails
        /// and "space/info/" is kept.
        /// </summary>
        private async UniTask<TalratixSpaceInfo> GetSpaceInfo(string spaceId)
        {
            string apiName = "space/info/";
            if (null != VRMeetingDataManager.instance.UsersData
            && VRMeetingDataManager.instance.UsersData.Me != null
            && VRMeetingDataManager.instance.UsersData.Me.Profile != null
            && string.IsNullOrEmpty(VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId))
            {
                Debug.Log("[VRMeetingVFBOMCManager][GetSpaceInfo] User has no org info, call another API.");
                apiName = "space/";
            }
            string apiUrl = GetOMCHostPath() + apiName;
            string jsonPost = Newtonsoft.Json.JsonConvert.SerializeObject(new SpaceId<string>(spaceId), Newtonsoft.Json.Formatting.Indented);
            string resStr = await PostJsonRequest(apiUrl, jsonPost, true);
            TalratixSpaceInfo ret = new TalratixSpaceInfo();
            JsonUtility.FromJsonOverwrite(resStr, ret);
            return ret;
        }


        /// <summary>
        /// Returns the raw reply text without parsing, so callers get whatever the endpoint sends
        /// back, or an empty string.
        /// </summary>
        public void SetGuestEnterSpace(string inRoomToken, TalratixOmcCompletedCallback<string> onCompleted, TalratixOmcFailedCallback onFailed)
        {
            Debug.Log("[VRMeetingVFBOMCManager][SetGuestEnterSpace] inRoomToken: " + SyncStringUtils.GetHideString(inRoomToken, 3));
            StartAsyncTask(async () =>
            {
                string ret = await SetGuestEnterSpace(inRoomToken);
                if (null != onCompleted) onCompleted(ret);
                Debug.Log("[VRMeetingVFBOMCManager][SetGuestEnterSpace] onCompleted called.");
            }, onFailed);
        }
        private async UniTask<string> SetGuestEnterSpace(string inRoomToken)
        {
            // The guest's in-room token is the only value posted; the endpoint records the entry
            // time from it.
            string apiName = "space/set_guest_entry_time/";
            string apiUrl = GetOMCHostPath() + apiName;
            string jsonPost = Newtonsoft.Json.JsonConvert.SerializeObject(new RoomToken<string>(inRoomToken), Newtonsoft.Json.Formatting.Indented);
            string ret = await PostJsonRequest(apiUrl, jsonPost, true);
            return ret;
        }

        public void GetBuildingInfo(string building_id, TalratixOmcCompletedCallback<TalratixBuildingInfo> onCompleted, TalratixOmcFailedCallback onFailed)
        {
            Debug.Log("[VRMeetingVFBOMCManager][GetBuildingInfo] Building id: " + SyncStringUtils.GetHideString(building_id, 3));
            StartAsyncTask(async () =>
            {
                TalratixBuildingInfo ret = await GetBuildingInfo(building_id);
                if (null != onCompleted) onCompleted(ret);
                Debug.Log("[VRMeetingVFBOMCManager][GetBuildingInfo] onCompleted called.");
            }, onFailed);
        }
        /// <summary>
        /// Building info and members use the same BuildingId body shape and differ only in endpoint
        /// name.
        /// </summary>
        private async UniTask<TalratixBuildingInfo> GetBuildingInfo(string buildingId)
        {
            string apiName = "building/info/";
            string apiUrl = GetOMCHostPath() + apiName;
            string jsonPost = Newtonsoft.Json.JsonConvert.SerializeObject(new BuildingId<string>(buildingId), Newtonsoft.Json.Formatting.Indented);
            string resStr = await PostJsonRequest(apiUrl, jsonPost, true);
            TalratixBuildingInfo ret = new TalratixBuildingInfo();
            JsonUtility.FromJsonOverwrite(resStr, ret);
            return ret;
        }
        public void GetBuildingMembers(string building_id, TalratixOmcCompletedCallback<TalratixBuildingMembers> onCompleted, TalratixOmcFailedCallback onFailed)
        {
            Debug.Log("[VRMeetingVFBOMCManager][GetBuildingMembers] Building id: " + SyncStringUtils.GetHideString(building_id, 3));
            StartAsyncTask(async () =>
            {
                TalratixBuildingMembers ret = await GetBuildingMembers(building_id);
                if (null != onCompleted) onCompleted(ret);
                Debug.Log("[VRMeetingVFBOMCManager][GetBuildingMembers] onCompleted called.");
            }, onFailed);
        }
        private async UniTask<TalratixBuildingMembers> GetBuildingMembers(string buildingId)
        {
            string apiName = "building/members/";
            string apiUrl = GetOMCHostPath() + apiName;
            string jsonPost = Newtonsoft.Json.JsonConvert.SerializeObject(new BuildingId<string>(buildingId), Newtonsoft.Json.Formatting.Indented);
            string resStr = await PostJsonRequest(apiUrl, jsonPost, true);
            TalratixBuildingMembers ret = new TalratixBuildingMembers();
            JsonUtility.FromJsonOverwrite(resStr, ret);
            return ret;
        }

        /// <summary>
        /// Mail content and recipient lists are passed straight through; the reply text is handed
        /// to onCompleted unparsed.
        /// </summary>
        public void SendEmail(string inSubject, string inTextBody, string inHtmlBody, string[] inToMails, string[] inCcMails, string[] inBccMails, TalratixOmcCompletedCallback<string> onCompleted, TalratixOmcFailedCallback onFailed)
        {
            Debug.Log("[VRMeetingVFBOMCManager][SendEmail] subject : " + SyncStringUtils.GetHideString(inSubject, 3));
            StartAsyncTask(async () =>
            {
                string ret = await SendEmail(inSubject, inTextBody, inHtmlBody, inToMails, inCcMails, inBccMails);
                if (null != onCompleted) onCompleted(ret);
                Debug.Log("[VRMeetingVFBOMCManager][SendEmail] onCompleted called.");
            }, onFailed);
        }
        private async UniTask<string> SendEmail(string inSubject, string inTextBody, string inHtmlBody, string[] inToMails, string[] inCcMails, string[] inBccMails)
        {
            string apiName = "user/send_mail";
            string apiUrl = GetOMCHostPath() + apiName;
            // Arguments follow the model constructor's parameter order, which puts the Bcc list
            // before To and Cc; keep that order in step with SendMailInfoModel.
            string jsonPost = Newtonsoft.Json.JsonConvert.SerializeObject(new SendMailInfoModel<string, string, string, string[], string[], string[]>(inSubject, inTextBody, inHtmlBody, inBccMails, inToMails, inCcMails), Newtonsoft.Json.Formatting.Indented);
            string ret = await PostJsonRequest(apiUrl, jsonPost, true);
            return ret;
        }
        /// <summary>
        /// Builds the extra headers before the task starts: the client language code is reduced by
        /// LanguageCodeConverterForOmc, and the time zone is passed as given. An empty entry is
        /// later skipped by DoJsonRequest, so that header is simply omitted.
        /// </summary>
        public void SendEmailTemplate(string inSessionId, string[] inEmails, string inActionType, string inCreatorAccId, TalratixOmcCompletedCallback<string> onCompleted, TalratixOmcFailedCallback onFailed, string inTimeZone, string inClientLangCode)
        {
            Debug.Log("[VRMeetingVFBOMCManager][SendEmailTemplate]");
            // Keys and values are kept in two parallel lists at matching indexes; DoJsonRequest
            // pairs them by index and ignores both lists if their lengths differ.
            List<string> tempHeaderKeys = new List<string>();
            tempHeaderKeys.Add("user-language");
            tempHeaderKeys.Add("user-time-zone");

            List<string> tempHeaderValues = new List<string>();
            tempHeaderValues.Add(LanguageCodeConverterForOmc(inClientLangCode));
            tempHeaderValues.Add(inTimeZone);
            StartAsyncTask(async () =>
            {
                string ret = await SendEmailTemplate(inSessionId, inEmails, inActionType, inCreatorAccId, tempHeaderKeys.ToArray(), tempHeaderValues.ToArray());
                if (null != onCompleted) onCompleted(ret);
                Debug.Log("[VRMeetingVFBOMCManager][SendEmailTemplate] onCompleted called.");
            }, onFailed);
        }
        private async UniTask<string> SendEmailTemplate(string inSessionId, string[] inEmails, string inActionType, string inCreatorAccId, string[] inExtraHeaderKeys, string[] inExtraHeaderValues)
        {
            string apiName = "user/send_mail_template";
            string apiUrl = GetOMCHostPath() + apiName;
            string jsonPost = Newtonsoft.Json.JsonConvert.SerializeObject(new SendEmailTemplateModel<string, string, string[], string>(inSessionId, inActionType, inEmails, inCreatorAccId), Newtonsoft.Json.Formatting.Indented);
            // usageEvent is false, so this template request is authorized with the user's access
            // token, and the extra headers ride along with it.
            string ret = await PostJsonRequest(apiUrl, jsonPost, true, false, inExtraHeaderKeys, inExtraHeaderValues);
            return ret;
        }

        public void LastJoinRoom(string inRoomToken, TalratixOmcCompletedCallback<string> onCompleted, TalratixOmcFailedCallback onFailed)
        {
            Debug.Log("[VRMeetingVFBOMCManager][LastJoinRoom] token : " + SyncStringUtils.GetHideString(inRoomToken, 3));
            StartAsyncTask(async () =>
            {
                string ret = await LastJoinRoomRecord(inRoomToken);
                if (null != onCompleted) onCompleted(ret);
                Debug.Log("[VRMeetingVFBOMCManager][LastJoinRoom] onCompleted called.");
            }, onFailed);
        }
        /// <summary>
        /// Posts the room token to the last-used endpoint and returns the reply text as is.
        /// </summary>
        private async UniTask<string> LastJoinRoomRecord(string inRoomToken)
        {
            string apiName = "space/update_last_used";
            string apiUrl = GetOMCHostPath() + apiName;
            string jsonPost = Newtonsoft.Json.JsonConvert.SerializeObject(new RoomToken<string>(inRoomToken), Newtonsoft.Json.Formatting.Indented);
            string ret = await PostJsonRequest(apiUrl, jsonPost, true);
            return ret;
        }

        /// <summary>
        /// Has to be called before usage events are sent if they need an AuthKey; events sent
        /// earlier go out without that header.
        /// </summary>
        public void SetServiceToken(string newToken)
        {
            serviceToken = newToken;
        }

        /// <summary>
        /// GetLeftPart(Authority) keeps scheme, host and port and drops the path, with no trailing
        /// slash. The absolute _RESOURCE_USAGE_API_PATH then supplies the slash and the usage
        /// route, whether the base came from HostName or the config file.
        /// </summary>
        public string GetOMCResourceUsageHostPath()
        {
            return new System.Uri(GetOMCHostPath()).GetLeftPart(System.UriPartial.Authority) + _RESOURCE_USAGE_API_PATH;
        }

        /// <summary>
        /// Maps a headset to the numeric platform code placed in usage events: desktop-tethered
        /// headsets give 2, the standalone group gives 1, desktop builds 3, Android 4 and iOS 5.
        /// Any device not listed gives 0.
        /// </summary>
        private int GetDeviceType(CommonComponent.VRHeadSetDevice device)
        {
            int ovrPlatCode = 0;
            switch (device)
            {
                case CommonComponent.VRHeadSetDevice.Vive:
                case CommonComponent.VRHeadSetDevice.VivePro:
                case CommonComponent.VRHeadSetDevice.Horus:
                case CommonComponent.VRHeadSetDevice.Index:
                case CommonComponent.VRHeadSetDevice.VivePro2:
                    ovrPlatCode = 2; /* SteamVR */
                    break;
                case CommonComponent.VRHeadSetDevice.Focus:
                case CommonComponent.VRHeadSetDevice.Oculus:
                case CommonComponent.VRHeadSetDevice.OculusQuest:
                case CommonComponent.VRHeadSetDevice.Sunrise:
                case CommonComponent.VRHeadSetDevice.Hubble:
                case CommonComponent.VRHeadSetDevice.Eyra:
                    ovrPlatCode = 1; /* Oculus */
                    break;
                case CommonComponent.VRHeadSetDevice.PurePc:
                case CommonComponent.VRHeadSetDevice.PureMacOS:
                    ovrPlatCode = 3; /* Unspecified/PC */
                    break;
                case CommonComponent.VRHeadSetDevice.PureAndroid:
                    ovrPlatCode = 4; /* Android */
                    break;
                case CommonComponent.VRHeadSetDevice.PureIos:
                    ovrPlatCode = 5; /* IOS */
                    break;
                default:
                    ovrPlatCode = 0; /* Unspecified */
                    break;
            }

            return ovrPlatCode;
        }

        /// <summary>
        /// Returns true for exactly the four combinations TelemetryContentTypeToOMCContentType maps
        /// to something other than Unknown; if one method gains a case, the other should too.
        /// </summary>
        public bool IsTargetContent(VRMeeting.Telemetry.TelemetryContentCategory telemetryContentCategory, VRMeeting.Events.UI.FileType fileType)
        {
            if (telemetryContentCategory == Telemetry.TelemetryContentCategory.WebNonVideo || telemetryContentCategory == Telemetry.TelemetryContentCategory.WebVideo)
            {
                return true;
            }
            else if (telemetryContentCategory == Telemetry.TelemetryContentCategory.VirtualDesktop)
            {
                return true;
            }
            else if (telemetryContentCategory == Telemetry.TelemetryContentCategory.OtherContent && fileType == VRMeeting.Events.UI.FileType.Video)
            {
                return true;
            }
            else if (telemetryContentCategory == Telemetry.TelemetryContentCategory.OtherContent && fileType == VRMeeting.Events.UI.FileType.PowerPoint)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks the category first and uses fileType only for OtherContent. For example,
        /// OtherContent with a PowerPoint file gives PPT, while any other pairing leaves Unknown.
        /// The enum is returned as its int value.
        /// </summary>
        public int TelemetryContentTypeToOMCContentType(VRMeeting.Telemetry.TelemetryContentCategory telemetryContentCategory, VRMeeting.Events.UI.FileType fileType)
        {
            ContentType omcContentType = ContentType.Unknown;

            if (telemetryContentCategory == Telemetry.TelemetryContentCategory.WebNonVideo || telemetryContentCategory == Telemetry.TelemetryContentCategory.WebVideo)
            {
                omcContentType = ContentType.Web;
            }
            else if (telemetryContentCategory == Telemetry.TelemetryContentCategory.VirtualDesktop)
            {
                omcContentType = ContentType.Desktop;
            }
            else if (telemetryContentCategory == Telemetry.TelemetryContentCategory.OtherContent && fileType == VRMeeting.Events.UI.FileType.Video)
            {
                omcContentType = ContentType.Video;
            }
            else if (telemetryContentCategory == Telemetry.TelemetryContentCategory.OtherContent && fileType == VRMeeting.Events.UI.FileType.PowerPoint)
            {
                omcContentType = ContentType.PPT;
            }

            Debug.Log(string.Format("[VRMeetingVFBOMCManager][TelemetryContentTypeToOMCContentType] Content type: {0}", omcContentType));
            return (int)omcContentType;
        }


        /// <summary>
        /// Sends one usage record. Without tracking consent the event is still sent, but with an
        /// empty account id. reqIndex is echoed back to onCompleted or onFailed so the caller can
        /// tell which queued record finished.
        /// </summary>
        public void SendUsage(string accountId, VRMeeting.Telemetry.TelemetryContentCategory telemetryContentCategory, VRMeeting.Events.UI.FileType fileType, string roomId, CommonComponent.VRHeadSetDevice device, long usedTime, long inTimestamp, long reqIndex, System.Action<long> onCompleted, TalratixOmcFailedWithRequestIndexCallback onFailed)
        {
            int contentType = TelemetryContentTypeToOMCContentType(telemetryContentCategory, fileType);
            Debug.Log(string.Format("[VRMeetingVFBOMCManager][SendUsage] Content type: {0}, used time: {1}", contentType, usedTime));

            // The check runs once, when the event is built; the body is fixed before the task
            // starts, so retries resend the same JSON even if consent changes meanwhile.
            if (!IsAbleSendUserPrivacyData())
            {
                Debug.Log("[VRMeetingVFBOMCManager][SendUsage] User does not agree application usage tracking, do not send account id.");
                accountId = "";
            }

            int ovrPlatCode = GetDeviceType(device);

            // The UsageEvent pairs the endpoint name with the serialized body; DoSendEvent joins
            // the name to the usage host path.
            UsageEvent usageEvent = new UsageEvent("event/usage");
            var obj = new UsageEventData<string, int, string, int, long, long>(accountId, contentType, roomId, ovrPlatCode, usedTime, inTimestamp);
            usageEvent.JsonString = Newtonsoft.Json.JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.Indented);

            // Uses the indexed runner, which also stops without retrying on a "200" code with
            // "Invalid auth key" and passes reqIndex to onFailed.
            StartAsyncTaskWithRequestIndex(async () =>
            {
                await DoSendEvent(usageEvent);
                if (null != onCompleted) onCompleted(reqIndex);
                Debug.Log("[VRMeetingVFBOMCManager][SendUsage] onCompleted called.");
            }, onFailed, reqIndex);
        }

        /// <summary>
        /// Unlike SendUsage, this skips the whole event when tracking consent is missing. It calls
        /// onCompleted synchronously with reqIndex, so the caller moves on as if the event had been
        /// sent.
        /// </summary>
        public void SendEnterRoom(string accountId, string roomId, long inTimestamp, long reqIndex, System.Action<long> onCompleted, TalratixOmcFailedWithRequestIndexCallback onFailed)
        {
            if (!IsAbleSendUserPrivacyData())
            {
                Debug.Log("[VRMeetingVFBOMCManager][SendEnterRoom] User does not agree application usage tracking, do not send enterroom.");

                if (null != onCompleted) onCompleted(reqIndex);
                return;
            }

            Debug.Log("[VRMeetingVFBOMCManager][SendEnterRoom] " + SyncStringUtils.GetHideString(roomId, 3));
            UsageEvent usageEvent = new UsageEvent("event/enterroom");
            var obj = new EnterRoomEventData<string, string, long>(accountId, roomId, inTimestamp);
            usageEvent.JsonString = Newtonsoft.Json.JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.Indented);

            StartAsyncTaskWithRequestIndex(async () =>
            {
                await DoSendEvent(usageEvent);
                if (null != onCompleted) onCompleted(reqIndex);
                Debug.Log("[VRMeetingVFBOMCManager][SendEnterRoom] onCompleted called.");
            }, onFailed, reqIndex);
        }

        /// <summary>
        /// Like SendUsage, missing consent only blanks the account id. This one uses the plain
        /// runner, so onCompleted takes no index and failures carry no reqIndex.
        /// </summary>
        public void SendAIUsage(string accountId, string roomId, string orgId, int inType, long inStartTimestamp, long inEndTimestamp, System.Action onCompleted, TalratixOmcFailedCallback onFailed)
        {
            Debug.Log("[VRMeetingVFBOMCManager][SendAIUsage] room id: " + SyncStringUtils.GetHideString(roomId, 3) + ", org id: " + SyncStringUtils.GetHideString(orgId, 3));

            if (!IsAbleSendUserPrivacyData())
            {
                Debug.Log("[VRMeetingVFBOMCManager][SendAIUsage] User does not agree application usage tracking, do not send account id.");
                accountId = "";
            }

            UsageEvent usageEvent = new UsageEvent("event/ai_usage");
            var obj = new AIUsageEventData<string, string, string, int, long, long>(accountId, roomId, orgId, inType, inStartTimestamp, inEndTimestamp);
            usageEvent.JsonString = Newtonsoft.Json.JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.Indented);

            StartAsyncTask(async () =>
            {
                await DoSendEvent(usageEvent);
                if (null != onCompleted) onCompleted();
                Debug.Log("[VRMeetingVFBOMCManager][SendAIUsage] onCompleted called.");
            }, onFailed);
        }

        /// <summary>
        /// Passes usageEvent true, so the request carries serviceToken instead of the user token.
        /// The reply is only logged, and a failure surfaces as an exception for the runner to
        /// retry.
        /// </summary>
        private async UniTask DoSendEvent(UsageEvent usageEvent)
        {
            System.String apiUrl = GetOMCResourceUsageHostPath() + usageEvent.EventApi;
            string resStr = await PostJsonRequest(apiUrl, usageEvent.JsonString, true, true);
            Debug.Log("[VRMeetingVFBOMCManager][DoSendEvent] Result: " + resStr + ".");
        }

        public void QueryAISwitch(string orgId, int type, TalratixOmcCompletedCallback<QueryAISwitchResponse> onCompleted, TalratixOmcFailedCallback onFailed)
        {
            Debug.Log(string.Format("[VRMeetingVFBOMCManager][QueryAISwitch] Org id: {0}, type: {1}", SyncStringUtils.GetHideString(orgId, 3), type));
            StartAsyncTask(async () =>
            {
                var ret = await QueryAISwtich(orgId, type);
                if (null != onCompleted) onCompleted(ret);
                Debug.Log("[VRMeetingVFBOMCManager][QueryAISwitch] onCompleted called.");
            }, onFailed);
        }

        /// <summary>
        /// The anonymous object's property names become the JSON keys, so org_id and type are sent
        /// exactly as written.
        /// </summary>
        private async UniTask<QueryAISwitchResponse> QueryAISwtich(string orgId, int inType)
        {
            string apiName = "org/ai_switch";
            string apiUrl = GetOMCHostPath() + apiName;
            string jsonPost = Newtonsoft.Json.JsonConvert.SerializeObject(new { org_id = orgId, type = inType }, Newtonsoft.Json.Formatting.Indented);
            string resStr = await PostJsonRequest(apiUrl, jsonPost, true);
            QueryAISwitchResponse res = new QueryAISwitchResponse();
            JsonUtility.FromJsonOverwrite(resStr, res);
            return res;
        }

        public void QueryAIUsage(string orgId, int type, long startTime, long endTime, TalratixOmcCompletedCallback<QueryAIUsageResponse> onCompleted, TalratixOmcFailedCallback onFailed)
        {
            Debug.Log(string.Format("[VRMeetingVFBOMCManager][QueryAIUsage] Org id: {0}, type: {1}, start: {2}, end: {3}", SyncStringUtils.GetHideString(orgId, 3), type, startTime, endTime));
            StartAsyncTask(async () =>
            {
                var ret = await QueryAIUsage(orgId, type, startTime, endTime);
                if (null != onCompleted) onCompleted(ret);
                Debug.Log("[VRMeetingVFBOMCManager][QueryAIUsage] onCompleted called.");
            }, onFailed);
        }
        /// <summary>
        /// Sends a time range along with the type and parses the reply as a single
        /// QueryAIUsageResponse object.
        /// </summary>
        private async UniTask<QueryAIUsageResponse> QueryAIUsage(string orgId, int inType, long inStartTime, long inEndTime)
        {
            string apiName = "org/ai_usage";
            string apiUrl = GetOMCHostPath() + apiName;
            string jsonPost = Newtonsoft.Json.JsonConvert.SerializeObject(new
            {
                org_id = orgId,
                type = inType,
                start_ts = inStartTime,
                end_ts = inEndTime
            }, Newtonsoft.Json.Formatting.Indented);
            string resStr = await PostJsonRequest(apiUrl, jsonPost, true);
            QueryAIUsageResponse res = new QueryAIUsageResponse();
            JsonUtility.FromJsonOverwrite(resStr, res);
            return res;
        }

        public void QueryAIUsages(string orgId, long startTime, long endTime, TalratixOmcCompletedCallback<QueryAIUsageResponse[]> onCompleted, TalratixOmcFailedCallback onFailed)
        {
            Debug.Log(string.Format("[VRMeetingVFBOMCManager][QueryAIUsages] Org id: {0}, start: {1}, end: {2}", SyncStringUtils.GetHideString(orgId, 3), startTime, endTime));
            StartAsyncTask(async () =>
            {
                var ret = await QueryAIUsages(orgId, startTime, endTime);
                if (null != onCompleted) onCompleted(ret);
                Debug.Log("[VRMeetingVFBOMCManager][QueryAIUsages] onCompleted called.");
            }, onFailed);
        }
        /// <summary>
        /// Hits the same endpoint as QueryAIUsage but leaves type out of the body and parses the
        /// reply as an array, one entry per returned usage record.
        /// </summary>
        private async UniTask<QueryAIUsageResponse[]> QueryAIUsages(string orgId, long inStartTime, long inEndTime)
        {
            string apiName = "org/ai_usage";
            string apiUrl = GetOMCHostPath() + apiName;
            string jsonPost = Newtonsoft.Json.JsonConvert.SerializeObject(new
            {
                org_id = orgId,
                start_ts = inStartTime,
                end_ts = inEndTime
            }, Newtonsoft.Json.Formatting.Indented);
            string resStr = await PostJsonRequest(apiUrl, jsonPost, true);
            return GetJsonArray<QueryAIUsageResponse>(resStr);
        }

        /// <summary>
        /// Wraps the raw array text in an object so JsonUtility can read it into
        /// Wrapper&lt;T&gt;.array. For example, [{...},{...}] becomes { "array": [{...},{...}]} and
        /// yields a two-element T[].
        /// </summary>
        private static T[] GetJsonArray<T>(string json)
        {
            return JsonUtility.FromJson<Wrapper<T>>("{ \"array\": " + json + "}").array;
        }

        // Base methods
        public class AcceptAllCertificatesSignedWithASpecificKeyPublicKey : CertificateHandler
        {
            private const string PINNED_PUBLIC_KEY = "<PINNED_PUBLIC_KEY>";

            /// <summary>
            /// Accepts a server certificate only when its public key, as the hex string
            /// X509Certificate2 gives, equals PINNED_PUBLIC_KEY ignoring case. Null or empty data,
            /// or bytes that fail to parse as a certificate, return false.
            /// </summary>
            protected override bool ValidateCertificate(byte[] certificateData)
            {
                if (null == certificateData || certificateData.Length == 0)
                {
                    return false;
                }
                try
                {
                    var certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(certificateData);
                    return string.Equals(certificate.GetPublicKeyString(), PINNED_PUBLIC_KEY, System.StringComparison.OrdinalIgnoreCase);
                }
                catch (System.Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// async void, so callers cannot await it. Each call has its own retry counter. A "400"
        /// code, or a "500" code with the message "user not found", ends at once with onFailed. Any
        /// other ErrorResponseException waits one second and runs the task again, up to
        /// maxRetryCount retries.
        /// </summary>
        private async void StartAsyncTask(System.Func<UniTask> task, TalratixOmcFailedCallback onFailed)
        {
            int retryCount = 0;
            while (true)
            {
                try
                {
                    // UniTask.Create calls the factory again on each pass of the loop, so every
                    // retry issues a fresh request rather than reusing the failed one.
                    await UniTask.Create(task);
                    break;
                }
                catch (ErrorResponseException e)
                {
                    Debug.LogError("[VRMeetingVFBOMCManager][StartAsyncTask] Error: " + e.ErrorResponse.Msg + " (" + e.ErrorResponse.Code + ")");

                    // Code is a string: the HTTP status text set in DoWebRequest or
                    // HandleUnityWebRequestException, unless the reply JSON overwrote it, so the
                    // check compares it with the text "400".
                    if (e.ErrorResponse.Code == "400")
                    {
                        if (null != onFailed) onFailed(e.ErrorResponse);
                        break;
                    }
                    if (e.ErrorResponse.Code == "500" && e.ErrorResponse.Msg == "user not found")
                    {
                        if (null != onFailed) onFailed(e.ErrorResponse);
                        break;
                    }
                    else if (retryCount >= maxRetryCount)
                    {
                        if (null != onFailed) onFailed(e.ErrorResponse);
                        break;
                    }
                    else
                    {
                        retryCount++;
                        Debug.LogError(string.Format("[VRMeetingVFBOMCManager][StartAsyncTask] Retry {0}.", retryCount));
                        await DelayForNextRetry();
                    }
                }
            }
        }

        /// <summary>
        /// Same retry rules as StartAsyncTask, with reqIndex passed to onFailed. One extra stop
        /// case: in DoWebRequest's status path a Code of "200" can only come from the reply JSON,
        /// since status 200 itself is not thrown there.
        /// </summary>
        private async void StartAsyncTaskWithRequestIndex(System.Func<UniTask> task, TalratixOmcFailedWithRequestIndexCallback onFailed, long reqIndex)
        {
            int retryCount = 0;
            while (true)
            {
                try
                {
                    await UniTask.Create(task);
                    break;
                }
                catch (ErrorResponseException e)
                {
                    Debug.LogError("[VRMeetingVFBOMCManager][StartAsyncTask] Error: " + e.ErrorResponse.Msg + " (" + e.ErrorResponse.Code + ")");

                    // Ends without retrying when the reply reports "Invalid auth key", so a usage
                    // event with a missing or rejected service token fails after one attempt.
                    if (e.ErrorResponse.Code == "200" && e.ErrorResponse.Msg == "Invalid auth key")
                    {
                        if (null != onFailed) onFailed(e.ErrorResponse, reqIndex);
                        break;
                    }
                    if (e.ErrorResponse.Code == "400")
                    {
                        if (null != onFailed) onFailed(e.ErrorResponse, reqIndex);
                        break;
                    }
                    if (e.ErrorResponse.Code == "500" && e.ErrorResponse.Msg == "user not found")
                    {
                        if (null != onFailed) onFailed(e.ErrorResponse, reqIndex);
                        break;
                    }
                    else if (retryCount >= maxRetryCount)
                    {
                        if (null != onFailed) onFailed(e.ErrorResponse, reqIndex);
                        break;
                    }
                    else
                    {
                        retryCount++;
                        Debug.LogError(string.Format("[VRMeetingVFBOMCManager][StartAsyncTask] Retry {0}.", retryCount));
                        await DelayForNextRetry();
                    }
                }
            }
        }

        /// <summary>
        /// The wait between retries is a constant 1000 ms and does not grow, so every retry starts
        /// about one second after the last failure.
        /// </summary>
        private static UniTask DelayForNextRetry()
        {
            return Cysharp.Threading.Tasks.UniTask.Delay(millisecondsDelay: 1000);
        }

        /// <summary>
        /// Reads the user access token at request time from SocialManager. If it is empty the
        /// request is still sent, only without an AuthKey header.
        /// </summary>
        private void ConfigRequestAuthHeader(UnityWebRequest req)
        {
            string authToken = CommonComponent.SocialManager.instance.GetAccessToken();
            if (string.IsNullOrEmpty(authToken))
            {
                Debug.Log("[VRMeetingVFBOMCManager][ConfigRequestAuthHeader] Auth token is null.");
                return;
            }
            req.SetRequestHeader("AuthKey", authToken);
        }
        /// <summary>
        /// Same header name as the user token, but the value comes from serviceToken; only
        /// DoJsonRequest's usageEvent branch calls this.
        /// </summary>
        private void ConfigRequestAuthHeaderForResourceUsage(UnityWebRequest req)
        {
            if (string.IsNullOrEmpty(serviceToken))
            {
                Debug.Log("[VRMeetingVFBOMCManager][ConfigRequestAuthHeaderForResourceUsage] Service token is null.");
                return;
            }
            req.SetRequestHeader("AuthKey", serviceToken);
        }
        /// <summary>
        /// Every API call in this class goes through here, so each one is a POST; the optional
        /// flags and header arrays pass through unchanged to DoJsonRequest.
        /// </summary>
        private async UniTask<string> PostJsonRequest(string apiUrl, string jsonPost, bool jsonRes = false, bool usageEvent = false, string[] inExtraHeaderKeys = null, string[] inExtraHeaderValues = null)
        {
            return await DoJsonRequest("POST", apiUrl, jsonPost, jsonRes, usageEvent, inExtraHeaderKeys, inExtraHeaderValues);
        }

        /// <summary>
        /// Builds the configure callback that DoWebRequest runs before sending; jsonRes adds the
        /// accept header, and usageEvent picks which AuthKey source is used.
        /// </summary>
        private async UniTask<string> DoJsonRequest(string method, string apiUrl, string jsonPost, bool jsonRes = false, bool usageEvent = false, string[] inExtraHeaderKeys = null, string[] inExtraHeaderValues = null)
        {
            // Wait for next for to make yield clearly.
            await UniTask.Yield();

            // The URL is masked with GetHideString before logging, like the ids in the public
            // methods.
            Debug.Log("[VRMeetingVFBOMCManager][DoJsonRequest] method: " + method + "\napiUrl: " + SyncStringUtils.GetHideString(apiUrl, 3));
            return await DoWebRequest(method, apiUrl, (UnityWebRequest req) =>
            {
                // An empty or null body attaches no upload handler, so the POST has no content,
                // but the JSON Content-Type header is still set.
                if (!string.IsNullOrEmpty(jsonPost))
                {
                    byte[] jsonBinary = new UTF8Encoding().GetBytes(jsonPost);
                    req.uploadHandler = new UploadHandlerRaw(jsonBinary);
                }
                req.SetRequestHeader("Content-Type", "application/json");

                // Extra headers apply only when both arrays are non-null and of equal length.
                // Pairs with an empty key or value are skipped one by one: keys [user-language,
                // user-time-zone] with values ["ja", ""] set only the language header.
                if (null != inExtraHeaderKeys && null != inExtraHeaderValues
                && inExtraHeaderKeys.Length == inExtraHeaderValues.Length)
                {
                    for (var i = 0; i < inExtraHeaderKeys.Length; ++i)
                    {
                        if (!string.IsNullOrEmpty(inExtraHeaderKeys[i]) && !string.IsNullOrEmpty(inExtraHeaderValues[i]))
                        {
                            req.SetRequestHeader(inExtraHeaderKeys[i], inExtraHeaderValues[i]);
                        }
                    }
                }

                // Each caller in this class passes true, so the accept header asks for JSON on
                // every request made here.
                if (jsonRes)
                {
                    req.SetRequestHeader("accept", "application/json");
                }

                if (usageEvent)
                {
                    ConfigRequestAuthHeaderForResourceUsage(req);
                }
                else
                {
                    ConfigRequestAuthHeader(req);
                }
            });
        }

        private async UniTask<string> DoWebRequest(string method, string apiUrl, System.Action<UnityWebRequest> configRequest)
        {
            // The using block disposes the request when the method leaves, so the reply text is
            // read inside the block before returning or throwing.
            using (UnityWebRequest req = new UnityWebRequest(apiUrl, method))
            {
                req.downloadHandler = new DownloadHandlerBuffer();
                // Runs the caller's setup before SendWebRequest, because headers and the upload
                // handler have to be in place before the request starts.
                configRequest?.Invoke(req);

                try
                {
                    Debug.Log("[VRMeetingVFBOMCManager] DoWebRequest: method: " + method + ", apiUrl: " + SyncStringUtils.GetHideString(apiUrl, 3));
                    // UniTask's ToUniTask throws UnityWebRequestException when Unity reports a
                    // failed result, so error statuses that Unity flags are handled in the catch
                    // below rather than in the status check.
                    await req.SendWebRequest().ToUniTask();
                    DownloadHandler downloader = req.downloadHandler;
                    Debug.Log("[VRMeetingVFBOMCManager] DoWebRequest: res code: " + req.responseCode);
                    // Only status 200 or below counts as success here; any higher status that
                    // reaches this line, for example 204, is turned into an ErrorResponseException
                    // carrying that code.
                    if (req.responseCode > 200) // 200 is okay
                    {
                        ErrorResponse er = new ErrorResponse();
                        string resStr = downloader.text;
                        // Code and Result are set before the overwrite, so an error body with
                        // matching keys replaces them. If parsing throws, the fallback keeps the
                        // status code and takes Msg from req.error.
                        try
                        {
                            er.Code = req.responseCode.ToString();
                            er.Result = req.result;
                            JsonUtility.FromJsonOverwrite(resStr, er);
                        }
                        catch (System.Exception)
                        {
                            er.Msg = req.error;
                            er.Code = req.responseCode.ToString();
                            er.Result = req.result;
                        }
                        throw new ErrorResponseException(er);
                    }
                    // Never returns null, so the parsers and raw-text callers get at least an
                    // empty string.
                    return downloader.text ?? "";
                }
                catch (UnityWebRequestException e)
                {
                    Debug.LogError("[VRMeetingVFBOMCManager]" + "DoWebRequest] Got exception: \nurl: " + SyncStringUtils.GetHideString(apiUrl, 3) + "\nmethod: " + method + "\nResult: " + e.Result + "\nText: " + e.Text);
                    // Converts the library exception into ErrorResponseException, the only type
                    // the task runners catch and retry.
                    throw HandleUnityWebRequestException(e);
                }
                catch (System.Exception e)
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// Starts from the exception's message, status code and result, then lets the error body in
        /// e.Text overwrite matching fields. If that body cannot be parsed, the fields fall back to
        /// the exception's own values.
        /// </summary>
        private ErrorResponseException HandleUnityWebRequestException(UnityWebRequestException e)
        {
            ErrorResponse er = new ErrorResponse();
            try
            {
                er.Msg = e.Message;
                er.Code = e.ResponseCode.ToString();
                er.Result = e.Result;
                JsonUtility.FromJsonOverwrite(e.Text, er);
            }
            catch (System.Exception)
            {
                er.Msg = e.Message;
                er.Code = e.ResponseCode.ToString();
                er.Result = e.Result;
            }
            return new ErrorResponseException(er);
        }

        /// <summary>
        /// Returns the config-file URL when the loader stored one, otherwise HostName. Callers
        /// append endpoint names directly, so the value must end with a slash.
        /// </summary>
        public string GetOMCHostPath()
        {
            if (string.IsNullOrEmpty(hostUrlFromConfigFile))
            {
                return HostName;
            }

            return hostUrlFromConfigFile;
        }

        /// <summary>
        /// Computes the host once from the same source GetOMCHostPath uses and caches it. Uri.Host
        /// drops scheme, port and path, so a base with a port such as 3001 yields only the bare
        /// host.
        /// </summary>
        public string GetOMCDomain()
        {
            if (string.IsNullOrEmpty(currentOMCDomain))
            {
                string domain;
                if (string.IsNullOrEmpty(hostUrlFromConfigFile))
                {
                    System.Uri uri = new System.Uri(HostName);
                    domain = uri.Host;
                    Debug.Log("[VRMeetingVFBOMCManager][GetOMCDomain] " + domain);

                    currentOMCDomain = domain;
                    return domain;
                }
                else
                {
                    System.Uri uri = new System.Uri(hostUrlFromConfigFile);
                    domain = uri.Host;
                    Debug.Log("[VRMeetingVFBOMCManager][GetOMCDomain] From config file: " + domain);
                    currentOMCDomain = domain;
                    return domain;
                }

            }
            else
            {
                return currentOMCDomain;
            }
        }

        /// <summary>
        /// Compares the current domain with the host part of each resource-usage constant and
        /// returns the first match, in order stage global, production global, production trial,
        /// then the China sets. The default HostName shares its host with _PRD_RESOURCE_USAGE_Host,
        /// so with no override this gives prd_global. A domain that matches none gives none.
        /// </summary>
        public DB.ResourceUsageDataLogService.ResourceUsageServerConfig GetResourceUsageServerConfig()
        {
            if (GetOMCDomain().Equals((new System.Uri(_STG_RESOURCE_USAGE_Host)).Host))
            {
                return DB.ResourceUsageDataLogService.ResourceUsageServerConfig.stg_global;
            }
            else if (GetOMCDomain().Equals(new System.Uri(_PRD_RESOURCE_USAGE_Host).Host))
            {
                return DB.ResourceUsageDataLogService.ResourceUsageServerConfig.prd_global;
            }
            else if (GetOMCDomain().Equals(new System.Uri(_PRD_TRIAL_RESOURCE_USAGE_Host).Host))
            {
                return DB.ResourceUsageDataLogService.ResourceUsageServerConfig.prd_trial_global;
            }
            else if (GetOMCDomain().Equals((new System.Uri(_STG_CN_RESOURCE_USAGE_Host)).Host))
            {
                return DB.ResourceUsageDataLogService.ResourceUsageServerConfig.stg_china;
            }
            else if (GetOMCDomain().Equals(new System.Uri(_PRD_CN_RESOURCE_USAGE_Host).Host))
            {
                return DB.ResourceUsageDataLogService.ResourceUsageServerConfig.prd_china;
            }
            else if (GetOMCDomain().Equals(new System.Uri(_PRD_CN_TRIAL_RESOURCE_USAGE_Host).Host))
            {
                return DB.ResourceUsageDataLogService.ResourceUsageServerConfig.prd_trial_china;
            }

            return DB.ResourceUsageDataLogService.ResourceUsageServerConfig.none;
        }

        // Config loader
        private void LoadServerLocationConfigFile()
        {
            // Reads the config text through VRMeetingDataManager and, in its callback, stores the
            // omcUrl of the server set named by "active". An empty file, the force-ignore flag, a
            // parse error, an empty active name or no matching set all leave hostUrlFromConfigFile
            // unchanged.
            Debug.Log("[VRMeetingVFBOMCManager][LoadServerLocationConfigFile][Enter]");
            VRMeetingDataManager.instance.LoadStreamingAssetsTextConfig(SERVER_LOCATION_CONFIG, (string inStr) =>
            {
                // Update server url from config file
                if (!string.IsNullOrEmpty(inStr))
                {
                    // When the settings flag is on, a present config file is ignored entirely and
                    // the built-in host stays in use.
                    if (NORVATECSettingsUtils.ForceIgnoreChinaServerLocationConfig)
                    {
                        Debug.Log("[VRMeetingVFBOMCManager][LoadServerLocationConfigFile] Detect force ignore server location config.");
                        return;
                    }

                    Debug.Log("[VRMeetingVFBOMCManager][LoadServerLocationConfigFile] Server location config loaded");
                    ServerLocationConfigSets activeServerLocationConfigSets = null;
                    try
                    {
                       
                        // A parse failure is caught and logged, so a malformed config file leaves
                        // the built-in host in place instead of breaking startup.
                        activeServerLocationConfigSets = JsonUtility.FromJson<ServerLocationConfigSets>(inStr);

                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError("[VRMeetingVFBOMCManager][LoadServerLocationConfigFile] e : " + e.Message);

                        return;
                    }

                    if (null != activeServerLocationConfigSets && !string.IsNullOrEmpty(activeServerLocationConfigSets.active))
                    {
                        Debug.Log("[VRMeetingVFBOMCManager][LoadServerLocationConfigFile] Server location active : " + activeServerLocationConfigSets.active);
                        // Takes the first set whose location equals the active name; later sets
                        // with the same location are never read.
                        for (int i = 0; i < activeServerLocationConfigSets.serverSets.Length; i++)
                        {
                            if (activeServerLocationConfigSets.serverSets[i].location == activeServerLocationConfigSets.active)
                            {
                                Debug.Log("[VRMeetingVFBOMCManager][LoadServerLocationConfigFile] Overwrited server locations");

                                // omcUrl is used verbatim as the API base, so it needs a scheme
                                // and a trailing slash for the endpoint concatenation and for the
                                // Uri parsing in GetOMCDomain.
                                hostUrlFromConfigFile = activeServerLocationConfigSets.serverSets[i].omcUrl;
                                break;
                            }
                        }
                    }
                }
            });
            Debug.Log("[VRMeetingVFBOMCManager][LoadServerLocationConfigFile][Leave]");
        }

        /// <summary>
        /// Reduces a client locale to the code sent in the user-language header. Listed locales map
        /// to short codes, for example "ja-JP" to "ja" and "es-ES" to "es", and the two Chinese
        /// variants keep their region. The explicitly listed European locales and any unknown code
        /// fall back to "en".
        /// </summary>
        private string LanguageCodeConverterForOmc(string inLangCode)
            {
                string retLanguageCode = "en";

                switch (inLangCode)
                {
                    case "en-US":
                    retLanguageCode = "en";
                        break;
                    case "ja-JP":
                    retLanguageCode = "ja";
                        break;
                    case "es":
                    case "es-ES":
                    retLanguageCode = "es";
                        break;
                    case "fr-FR":
                        retLanguageCode = "fr";
                        break;
                    case "de-DE":
                        retLanguageCode = "de";
                        break;
                    case "cs-CZ":
                    case "da-DK":
                    case "nl-NL":
                    case "it-IT":
                    case "no":
                    case "pl-PL":
                    case "fl-FL":
                    case "ru-RU":
                    case "sv-SE":
                        retLanguageCode = "en"; // OMC not support these languages.
                        break;
                    case "ko-KR":
                        retLanguageCode = "ko";
                        break;
                    case "zh-TW":
                        retLanguageCode = "zh-TW";
                        break;
                    case "zh-CN":
                        retLanguageCode = "zh-CN";
                        break;
                    default:
                        break;
                }
                return retLanguageCode;
            }

        /// <summary>
        /// Gates account ids and enter-room events on the user's tracking choice. It returns false
        /// when the data manager, UsersData or Me is missing. Otherwise only a setting of exactly 1
        /// returns true; 0 or any other value returns false.
        /// </summary>
        private bool IsAbleSendUserPrivacyData()
        {
            if(null == VRMeetingDataManager.instance || null == VRMeetingDataManager.instance.UsersData || null == VRMeetingDataManager.instance.UsersData.Me)
            {
                return false;
            }

            bool haveNcaaSetting = VRMeetingDataManager.instance.UsersData.Me.HasSetApplicationUsageTracking;
            int nacaSetting = VRMeetingDataManager.instance.UsersData.Me.ApplicationUsageTrackingSetting;

            if(nacaSetting != 1)
            {
                return false;
            }

            return true;
        }
    }
}
