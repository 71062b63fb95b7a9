/*
 * Wraps each community endpoint in one typed method. Each builds the URL from the community host,
 * the fixed API prefix and a path, and packs its arguments into an anonymous JSON body or, for
 * GETs, a query. It then hands both to the base class's send helpers together with a freshly
 * constructed response model. Methods declared to return an interface await the concrete model so
 * the task's type can widen; the others pass the base task straight through. Paged calls send from
 * and size in the body, or through Range as query parameters for GETs. Failures come back as
 * ErrorResponseException from the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FriendGraph.Model;
using UnityEngine.Networking;

namespace FriendGraph
{
    /// <summary>
    /// The community API (/api/community/v1) that FriendGraphSession and FriendGraphManager call.
    /// </summary>
    public class HttpRequestManager : AbstractHttpRequestManager
    {
        /// <summary>
        /// Placed between the host and every endpoint path.
        /// </summary>
        private const string Api = "/api/community/v1";

        /// <summary>
        /// Called by the base SendRequest only when a session is given. The account id goes through
        /// Utility.CheckAccountID before any header is set.
        /// </summary>
        protected override void ConfigRequestAuthHeader(ISessionCertification sessionCertification, UnityWebRequest req)
        {
            Utility.CheckAccountID(sessionCertification.AccountID);
            req.SetRequestHeader("X-BRARIBEX-Account-Id", sessionCertification.AccountID);
            // The token header is optional. A certification built with a null token, as CreateUser
            // does, sends only the account-id header.
            if (!string.IsNullOrEmpty(sessionCertification.BRARIBEXToken))
            {
                req.SetRequestHeader("AuthKey", sessionCertification.BRARIBEXToken);
            }
        }

        /// <summary>
        /// Reads HostNameCommunity on every call, so host changes in Configs apply to the next
        /// request. For example, path "/friends" becomes "&lt;community
        /// host&gt;/api/community/v1/friends".
        /// </summary>
        private string Url(string path)
        {
            return HostNameCommunity + Api + path;
        }

        /// <summary>
        /// Builds the paging query. from 0 and size 20 give {"from":"0","size":"20"}; "service" is
        /// added only when it is non-null.
        /// </summary>
        private static Dictionary<string, string> Range(int from, int size, string service = null)
        {
            Dictionary<string, string> query = new Dictionary<string, string> { { "from", from.ToString() }, { "size", size.ToString() } };
            if (service != null)
            {
                query.Add("service", service);
            }
            return query;
        }

        /// <summary>
        /// A null service returns a null query, so GetJsonRequest appends no '?' at all.
        /// </summary>
        private static Dictionary<string, string> Service(string service)
        {
            return service == null ? null : new Dictionary<string, string> { { "service", service } };
        }

        #region User

        /// <summary>
        /// Creates the user for an existing account id. The certification has a null token, so only
        /// the account-id header is sent. Newtonsoft writes unset nullable flags as JSON null
        /// rather than leaving them out.
        /// </summary>
        internal async Task<IUser> CreateUser(string accountID, string name, string preferredUsername, string summary, bool? searchable, bool? showOnlineLocation, bool? showOnlineStatus)
        {
            var body = new { name, preferredUsername, summary, searchable, showOnlineLocation, showOnlineStatus };
            return await PostJsonRequestWithResponse(new SessionCertification(accountID, null), Url("/braribex/user"), body, new UserStatus());
        }

        /// <summary>
        /// Registration runs without a session, so no auth headers are sent; email and password
        /// travel in the JSON body.
        /// </summary>
        internal async Task<IUser> CreateUser(string email, string name, string password, string preferredUsername, string summary, bool? searchable, bool? showOnlineLocation, bool? showOnlineStatus)
        {
            var body = new { email, name, password, preferredUsername, summary, searchable, showOnlineLocation, showOnlineStatus };
            return await PostJsonRequestWithResponse(null, Url("/user/register"), body, new UserStatus());
        }

        internal Task<UserRelationship> GetUser(ISessionCertification session, string service)
        {
            // The service filter, when given, is sent as a query parameter of this GET.
            return GetJsonRequest(session, Url("/user"), new UserRelationship(), Service(service));
        }

        internal async Task<IUserStatus> PatchUserName(ISessionCertification session, string newName)
        {
            return await PatchJsonRequestWithResponse(session, Url("/user"), new { name = newName }, new UserStatus());
        }

        /// <summary>
        /// Returns true once the DELETE succeeds. A failure throws ErrorResponseException instead,
        /// so the result is never false.
        /// </summary>
        internal async Task<bool> DeleteUser(ISessionCertification session)
        {
            await DeleteJsonRequest(session, Url("/user"), null);
            return true;
        }

        /// <summary>
        /// Reads and sets the same /user/isused path, by GET and POST, both filling
        /// CommunityServiceUsed.
        /// </summary>
        internal async Task<ICommunityServiceUsed> GetIsusedCommunityService(ISessionCertification session)
        {
            return await GetJsonRequest(session, Url("/user/isused"), new CommunityServiceUsed());
        }

        internal async Task<ICommunityServiceUsed> SetIsusedCommunityService(ISessionCertification session, bool isused)
        {
            return await PostJsonRequestWithResponse(session, Url("/user/isused"), new { isused }, new CommunityServiceUsed());
        }

        /// <summary>
        /// The setting calls below POST a single flag and fill a UserStatus. That model is handed
        /// back through whichever narrower interface the method declares.
        /// </summary>
        internal async Task<IUserStatus> SetMessageNotification(ISessionCertification session, bool messageNotification)
        {
            return await PostJsonRequestWithResponse(session, Url("/setting/message/notification"), new { messageNotification }, new UserStatus());
        }

        internal async Task<IUserStatus> SetListFriend(ISessionCertification session, bool listFriend)
        {
            return await PostJsonRequestWithResponse(session, Url("/setting/listFriend"), new { listFriend }, new UserStatus());
        }

        internal async Task<IUserSearchable> UpdateUserSearchable(ISessionCertification session, bool searchable)
        {
            return await PostJsonRequestWithResponse(session, Url("/setting/searchable"), new { searchable }, new UserStatus());
        }

        /// <summary>
        /// The online location and status settings return their dedicated response models directly,
        /// without awaiting.
        /// </summary>
        internal Task<ShowOnlineLocationResp> SetUserShowLocationSetting(ISessionCertification session, bool showOnlineLocation)
        {
            return PostJsonRequestWithResponse(session, Url("/setting/showOnlineLocation"), new { showOnlineLocation }, new ShowOnlineLocationResp());
        }

        internal Task<ShowOnlineStatusResp> SetUserShowStatusSetting(ISessionCertification session, bool showOnlineStatus)
        {
            return PostJsonRequestWithResponse(session, Url("/setting/showOnlineStatus"), new { showOnlineStatus }, new ShowOnlineStatusResp());
        }

        internal async Task<IUserUploadSetting> SetUploadSetting(ISessionCertification session, bool uploadAccept)
        {
            return await PostJsonRequestWithResponse(session, Url("/setting/upload"), new { uploadAccept }, new UserStatus());
        }

        /// <summary>
        /// Reads the same /user endpoint as GetUser, but fills a UserStatus and sends no service
        /// query.
        /// </summary>
        internal async Task<IUserUploadSetting> GetUploadSetting(ISessionCertification session)
        {
            return await GetJsonRequest(session, Url("/user"), new UserStatus());
        }

        internal async Task<IUserHeartBeatStatus> SendHeartBeat(ISessionCertification session, string service)
        {
            // The heartbeat reply is read into UserOnLineInfoStatus and returned as
            // IUserHeartBeatStatus.
            return await PostJsonRequestWithResponse(session, Url("/user/heartbeat"), new { service }, new UserOnLineInfoStatus());
        }

        internal Task SetUserOnlineLocationAndStatus(ISessionCertification session, string onlineLocation, string onlineStatus, string onlineLocationUrl, string service)
        {
            // The response text is discarded; only success or an exception reaches the caller.
            return PostJsonRequest(session, Url("/user/online"), new { onlineLocation, onlineStatus, onlineLocationUrl, service });
        }

        #endregion

        #region Users

        internal Task<UserOnLineInfoList> GetUsersInfoList(ISessionCertification session, string[] iris, string service)
        {
            // Looks up several users at once by posting their iris with the service filter.
            return PostJsonRequestWithResponse(session, Url("/users/get"), new { iris, service }, new UserOnLineInfoList());
        }

        internal async Task<IEnumerable<UserRelationship>> GetUsersRelationships(ISessionCertification session, List<UserOnLineInfoStatus> users, string service)
        {
            // Only each user's Iri is sent. A null list throws from Select before any request is
            // made, and an empty list posts an empty array.
            var body = new { iris = users.Select(user => user.Iri).ToArray(), service };
            UsersFriendshipStatus relationships = await PostJsonRequestWithResponse(session, Url("/users/relationships"), body, new UsersFriendshipStatus());
            // The caller receives whatever GetConcreteData yields from the filled
            // UsersFriendshipStatus.
            return relationships.GetConcreteData();
        }

        internal Task<OnlineLocationsAndStatuses> GetUsersOnlineLocationsAndStatuses(ISessionCertification session, IUser[] users, string service)
        {
            // Same iri-array body as the relationship lookup, but for online location and status,
            // with an array of IUser as input.
            var body = new { iris = users.Select(user => user.Iri).ToArray(), service };
            return PostJsonRequestWithResponse(session, Url("/users/online/get"), body, new OnlineLocationsAndStatuses());
        }

        internal async Task<UserProfile> GetUserProfile(ISessionCertification session, IUserRelationship user, string service)
        {
            // The profile is requested for the user's Iri, sent as targetActorIri.
            return await PostJsonRequestWithResponse(session, Url("/user/profile"), new { targetActorIri = user.Iri, service }, new UserProfile());
        }

        /// <summary>
        /// Shared by every user and friend search. keyword, from, size and service all go in the
        /// POST body, and a null service is written as JSON null.
        /// </summary>
        private async Task<IUsers> SearchUsers(ISessionCertification session, string path, string keyword, int from, int size, string service)
        {
            return await PostJsonRequestWithResponse(session, Url(path), new { keyword, from, size, service }, new Users());
        }

        internal Task<IUsers> SearchUsers(ISessionCertification session, string keyword, int from, int size, string service)
        {
            return SearchUsers(session, "/users/search", keyword, from, size, service);
        }

        internal Task<IUsers> SearchUnfriends(ISessionCertification session, string keyword, int from, int size, string service)
        {
            return SearchUsers(session, "/users/search/unfriends", keyword, from, size, service);
        }

        internal Task<IUsers> SearchUsersSameLocation(ISessionCertification session, string keyword, int from, int size, string service)
        {
            return SearchUsers(session, "/users/search/sameLocation", keyword, from, size, service);
        }

        internal Task<IUsers> SearchUsersOnline(ISessionCertification session, string keyword, int from, int size, string service)
        {
            return SearchUsers(session, "/users/search/online", keyword, from, size, service);
        }

        #endregion

        #region Friends and requests

        internal async Task<IUsers> GetFriendList(ISessionCertification session, int from, int size, string service)
        {
            // The friend list is a GET, so paging and service travel as query parameters through
            // Range.
            return await GetJsonRequest(session, Url("/friends"), new Users(), Range(from, size, service));
        }

        internal Task<IUsers> SearchFriends(ISessionCertification session, string keyword, int from, int size, string service)
        {
            // Friend searches reuse the shared search helper with their own paths.
            return SearchUsers(session, "/friends/search", keyword, from, size, service);
        }

        internal Task<IUsers> SearchFriendsByID(ISessionCertification session, string keyword, int from, int size, string service)
        {
            return SearchUsers(session, "/friends/search/id", keyword, from, size, service);
        }

        internal Task RemoveFriend(ISessionCertification session, IUserRelationship user)
        {
            // The target is removed through a DELETE that carries a JSON body naming the user's
            // Iri.
            return DeleteJsonRequest(session, Url("/friend"), new { targetActorIri = user.Iri });
        }

        /// <summary>
        /// /friend/request is the same path for sending (POST) and withdrawing (DELETE) a request,
        /// both keyed by targetActorIri.
        /// </summary>
        internal Task SendFndReq(ISessionCertification session, IUserRelationship user)
        {
            return PostJsonRequest(session, Url("/friend/request"), new { targetActorIri = user.Iri });
        }

        internal Task UndoSendFriendRequest(ISessionCertification session, IUserRelationship user)
        {
            return DeleteJsonRequest(session, Url("/friend/request"), new { targetActorIri = user.Iri });
        }

        /// <summary>
        /// Accepting and rejecting use separate POST paths with the same targetActorIri body.
        /// </summary>
        internal Task AcceptFndReq(ISessionCertification session, IUserRelationship user)
        {
            return PostJsonRequest(session, Url("/friend/request/accept"), new { targetActorIri = user.Iri });
        }

        internal Task RejectFndReq(ISessionCertification session, IUserRelationship user)
        {
            return PostJsonRequest(session, Url("/friend/request/reject"), new { targetActorIri = user.Iri });
        }

        internal async Task<IUsers> GetReceivedFriendRequests(ISessionCertification session, int from, int size)
        {
            // Received and sent request lists page through query parameters and take no service
            // filter.
            return await GetJsonRequest(session, Url("/friend/requests/received"), new Users(), Range(from, size));
        }

        internal async Task<IUsers> GetSendedFriendRequests(ISessionCertification session, int from, int size)
        {
            return await GetJsonRequest(session, Url("/friend/requests/sent"), new Users(), Range(from, size));
        }

        internal Task<IUsers> SearchReceivedFriendRequests(ISessionCertification session, string keyword, int from, int size)
        {
            // The searches over friend requests pass a null service, which is written as JSON null
            // in the body.
            return SearchUsers(session, "/friend/requests/received/search", keyword, from, size, null);
        }

        internal Task<IUsers> SearchSendedFriendRequests(ISessionCertification session, string keyword, int from, int size)
        {
            return SearchUsers(session, "/friend/requests/sent/search", keyword, from, size, null);
        }

        /// <summary>
        /// Favorites are added (POST) and removed (DELETE) on the same path. These take a raw iri
        /// string rather than a user object.
        /// </summary>
        internal Task AddFavoriteFriend(ISessionCertification session, string friendIri)
        {
            return PostJsonRequest(session, Url("/friend/favorite"), new { targetActorIri = friendIri });
        }

        internal Task RemoveFavoriteFriend(ISessionCertification session, string friendIri)
        {
            return DeleteJsonRequest(session, Url("/friend/favorite"), new { targetActorIri = friendIri });
        }

        internal async Task<IDatas<IUserOnLineInfoStatus>> GetFavoriteFriendsList(ISessionCertification session, string service)
        {
            // DataContainer pairs the concrete element type that JsonUtility can fill with the
            // interface type handed to callers.
            return await GetJsonRequest(session, Url("/friends/favorite"), new DataContainer<UserOnLineInfoStatus, IUserOnLineInfoStatus>(), Service(service));
        }

        internal async Task<IDatas<IUserOnLineInfoStatus>> SearchFavoriteFriends(ISessionCertification session, string keyword, string onlineStatus, string service)
        {
            // onlineStatus is sent as a further filter beside the keyword and service.
            var body = new { keyword, onlineStatus, service };
            return await PostJsonRequestWithResponse(session, Url("/friends/favorite/search"), body, new DataContainer<UserOnLineInfoStatus, IUserOnLineInfoStatus>());
        }

        internal async Task<IUser> SetFriendNickName(ISessionCertification session, string iri, string nickName)
        {
            // The nickname is changed with a PATCH that fills a UserInfo.
            return await PatchJsonRequestWithResponse(session, Url("/friend/nickname"), new { targetActorIri = iri, nickName }, new UserInfo());
        }

        internal async Task<IDatas<IUserFriendInfos>> GetFriendMutualFriends(ISessionCertification session, IEnumerable<string> friendIris, string service)
        {
            // The iris are enumerated once into an array, so a lazy sequence runs only once. A
            // null sequence throws before any request is made.
            var body = new { iris = friendIris.ToArray(), service };
            return await PostJsonRequestWithResponse(session, Url("/friends/mutual"), body, new DataContainer<UserFriendInfos, IUserFriendInfos>());
        }

        internal async Task<IDatas<IUserFriendInfos>> GetFriendMutualFriendsAndRelatedFriends(ISessionCertification session, int from, int size, IEnumerable<string> iris, string service)
        {
            // Same as the mutual-friends call, plus paging in the body.
            var body = new { from, size, iris = iris.ToArray(), service };
            return await PostJsonRequestWithResponse(session, Url("/friends/mutual/related"), body, new DataContainer<UserFriendInfos, IUserFriendInfos>());
        }

        #endregion

        #region Friend groups

        internal async Task<IFriendGroupInfo> CreateFriendGroup(ISessionCertification session, string name, string[] memberIris, string service)
        {
            // The member iris go in the body as given; a null array is written as JSON null.
            return await PostJsonRequestWithResponse(session, Url("/friendGroup"), new { name, memberIris, service }, new FriendGroupInfo());
        }

        internal async Task<IFriendGroupInfo> GetFriendGroup(ISessionCertification session, string groupID, string service)
        {
            // The friend group id is sent as categoryId in every friend-group call. This lookup is
            // a POST rather than a GET.
            return await PostJsonRequestWithResponse(session, Url("/friendGroup/get"), new { categoryId = groupID, service }, new FriendGroupInfo());
        }

        internal async Task<IDatas<IFriendGroup>> GetFriendGroupList(ISessionCertification session)
        {
            // Lists every friend group with a plain GET and no query.
            return await GetJsonRequest(session, Url("/friendGroups"), new DataContainer<FriendGroup, IFriendGroup>());
        }

        /// <summary>
        /// Members are added (POST) and removed (DELETE) on the same path. Both fill
        /// GroupChatMemberResponse.
        /// </summary>
        internal async Task<IGroupChatMemberResponse> AddFriendGroupMembers(ISessionCertification session, string groupID, string[] memberIris)
        {
            return await PostJsonRequestWithResponse(session, Url("/friendGroup/members"), new { categoryId = groupID, memberIris }, new GroupChatMemberResponse());
        }

        internal async Task<IGroupChatMemberResponse> RemoveFriendGroupMembers(ISessionCertification session, string groupID, string[] memberIris)
        {
            return await DeleteJsonRequestWithResponse(session, Url("/friendGroup/members"), new { categoryId = groupID, memberIris }, new GroupChatMemberResponse());
        }

        internal async Task<IFriendGroupInfo> RenameFriendGroup(ISessionCertification session, string groupID, string name, string service)
        {
            // Renaming uses PATCH on the creation path, with the group id and new name.
            return await PatchJsonRequestWithResponse(session, Url("/friendGroup"), new { categoryId = groupID, name, service }, new FriendGroupInfo());
        }

        internal Task RemoveFriendGroup(ISessionCertification session, string groupID)
        {
            // Deleting the group sends only its categoryId.
            return DeleteJsonRequest(session, Url("/friendGroup"), new { categoryId = groupID });
        }

        internal async Task<IDatas<IFriendGroup>> SearchFriendGroup(ISessionCertification session, string keyword, string service)
        {
            return await PostJsonRequestWithResponse(session, Url("/friendGroups/search"), new { keyword, service }, new DataContainer<FriendGroup, IFriendGroup>());
        }

        /// <summary>
        /// These two overloads post to the same path. Each body carries only its own key:
        /// categoryId for a friend group, or memberIris for a list of users.
        /// </summary>
        internal async Task<IDatas<IGroupChatInfo>> GetGroupChatsListWithSameMembers(ISessionCertification session, string friendGroupID)
        {
            return await PostJsonRequestWithResponse(session, Url("/chats/group/sameMembers"), new { categoryId = friendGroupID }, new DataContainer<GroupChatInfo, IGroupChatInfo>());
        }

        internal async Task<IDatas<IGroupChatInfo>> GetGroupChatsListWithSameMembers(ISessionCertification session, string[] userIris)
        {
            return await PostJsonRequestWithResponse(session, Url("/chats/group/sameMembers"), new { memberIris = userIris }, new DataContainer<GroupChatInfo, IGroupChatInfo>());
        }

        #endregion

        #region Chats and notes

        internal async Task<IChats> GetChats(ISessionCertification session, int from, int size)
        {
            // Chat lists, muted or not, page through query parameters without a service filter.
            return await GetJsonRequest(session, Url("/chats"), new Chats(), Range(from, size));
        }

        internal async Task<IChats> GetMutedChats(ISessionCertification session, int from, int size)
        {
            return await GetJsonRequest(session, Url("/chats/muted"), new Chats(), Range(from, size));
        }

        internal async Task<IChat> GetChat(ISessionCertification session, string targetIri)
        {
            // Fetches the chat with the target given by iri, sent as targetActorIri.
            return await PostJsonRequestWithResponse(session, Url("/chat/get"), new { targetActorIri = targetIri }, new Chat());
        }

        internal async Task<IChat> CreateGroupChat(ISessionCertification session, string name, string summary, IUserRelationship[] users)
        {
            // Members are sent as their iris only; a null array throws from Select before the
            // request.
            var body = new { name, summary, memberIris = users.Select(user => user.Iri).ToArray() };
            return await PostJsonRequestWithResponse(session, Url("/chat/group"), body, new Chat());
        }

        internal async Task<IChat> PatchChat(ISessionCertification session, IChat chat, string name, string summary)
        {
            // The chat to rename is identified by its TargetIri, sent as targetGroupIri, together
            // with the new name and summary.
            return await PatchJsonRequestWithResponse(session, Url("/chat/group"), new { name, summary, targetGroupIri = chat.TargetIri }, new Chat());
        }

        internal async Task<IGroupChatMemberResponse> CreateGroupChatMember(ISessionCertification session, IChat chat, IUserRelationship[] users)
        {
            var body = new { targetGroupIri = chat.TargetIri, memberIris = users.Select(user => user.Iri).ToArray() };
            return await PostJsonRequestWithResponse(session, Url("/chat/group/members"), body, new GroupChatMemberResponse());
        }

        internal async Task<IGroupChatMemberResponse> RemoveGroupChatMember(ISessionCertification session, IChat chat, IUserRelationship user)
        {
            // The single user is wrapped in a one-element array, so removal sends the same body
            // shape as adding members.
            var body = new { targetGroupIri = chat.TargetIri, memberIris = new[] { user.Iri } };
            return await DeleteJsonRequestWithResponse(session, Url("/chat/group/members"), body, new GroupChatMemberResponse());
        }

        internal async Task<IUsers> GetGroupChatMembers(ISessionCertification session, int from, int size, IChat chat)
        {
            // Member paging goes in the POST body rather than in the query.
            return await PostJsonRequestWithResponse(session, Url("/chat/group/members/get"), new { targetGroupIri = chat.TargetIri, from, size }, new Users());
        }

        internal Task LeaveGroupChat(ISessionCertification session, IChat chat)
        {
            // Leaving needs only the group's iri; the response body is ignored.
            return PostJsonRequest(session, Url("/chat/group/members/leave"), new { targetGroupIri = chat.TargetIri });
        }

        /// <summary>
        /// Hide, mute and unmute each POST the chat's iri under the key targetActorIri.
        /// </summary>
        internal Task HideChat(ISessionCertification session, string chatIri)
        {
            return PostJsonRequest(session, Url("/chat/hide"), new { targetActorIri = chatIri });
        }

        internal Task MuteChat(ISessionCertification session, string chatIri)
        {
            return PostJsonRequest(session, Url("/chat/mute"), new { targetActorIri = chatIri });
        }

        internal Task UnmuteChat(ISessionCertification session, string chatIri)
        {
            return PostJsonRequest(session, Url("/chat/unmute"), new { targetActorIri = chatIri });
        }

        /// <summary>
        /// The message text is sent under the key content.
        /// </summary>
        internal Task CreateNote(ISessionCertification session, string targetIri, string msg)
        {
            return PostJsonRequest(session, Url("/chat/note"), new { targetActorIri = targetIri, content = msg });
        }

        internal Task CreateFileNote(ISessionCertification session, string targetIri, FileNodeData[] files)
        {
            // The file descriptors are serialized by Newtonsoft as a JSON array named files.
            return PostJsonRequest(session, Url("/chat/note/file"), new { targetActorIri = targetIri, files });
        }

        internal Task ReadNotes(ISessionCertification session, string targetIri, INote note)
        {
            // The note's Iri is sent as noteIri, next to the chat's targetActorIri.
            return PostJsonRequest(session, Url("/chat/notes/read"), new { targetActorIri = targetIri, noteIri = note.Iri });
        }

        /// <summary>
        /// Shared by the three note fetches. GetNotesWithIri passes a null noteIri, which is
        /// written as JSON null for targetNoteIri.
        /// </summary>
        private async Task<INotes> GetNotes(ISessionCertification session, string path, string targetIri, string noteIri, int from, int size)
        {
            var body = new { targetActorIri = targetIri, targetNoteIri = noteIri, from, size };
            return await PostJsonRequestWithResponse(session, Url(path), body, new Notes());
        }

        internal Task<INotes> GetNotesWithIri(ISessionCertification session, string targetIri, int from, int size)
        {
            return GetNotes(session, "/chat/notes/get", targetIri, null, from, size);
        }

        /// <summary>
        /// The after and before variants fetch relative to the given note, each on its own path.
        /// </summary>
        internal Task<INotes> GetNotesAfterNote(ISessionCertification session, string targetIri, string noteIri, int from, int size)
        {
            return GetNotes(session, "/chat/notes/get/afterTargetNoteIri", targetIri, noteIri, from, size);
        }

        internal Task<INotes> GetNotesBeforeNote(ISessionCertification session, string targetIri, string noteIri, int from, int size)
        {
            return GetNotes(session, "/chat/notes/get/beforeTargetNoteIri", targetIri, noteIri, from, size);
        }

        /// <summary>
        /// Shared by the chat and note searches. Unlike the user searches, its body has no service
        /// field.
        /// </summary>
        private async Task<IChats> SearchChats(ISessionCertification session, string path, string keyword, int from, int size)
        {
            return await PostJsonRequestWithResponse(session, Url(path), new { keyword, from, size }, new Chats());
        }

        internal Task<IChats> SearchGroupChatsName(ISessionCertification session, string keyword, int from, int size)
        {
            return SearchChats(session, "/chats/search/group", keyword, from, size);
        }

        internal Task<IChats> SearchPrivateChatsName(ISessionCertification session, string keyword, int from, int size)
        {
            return SearchChats(session, "/chats/search/private", keyword, from, size);
        }

        internal Task<IChats> SearchNotesContent(ISessionCertification session, string keyword, int from, int size)
        {
            return SearchChats(session, "/chats/search/notes", keyword, from, size);
        }

        internal Task<IChats> SearchMixChats(ISessionCertification session, string keyword, int from, int size)
        {
            return SearchChats(session, "/chats/search", keyword, from, size);
        }

        /// <summary>Uploads the file's bytes under its key, reporting the upload progress.</summary>
        internal async Task UploadImage(ISessionCertification session, string fileKey, byte[] fileData, Action<float> onProgress)
        {
            // The file key is escaped into a single path segment. The request is a PUT of the raw
            // bytes, with no JSON and no Content-Type set here.
            using (UnityWebRequest req = new UnityWebRequest(Url("/file/" + UnityWebRequest.EscapeURL(fileKey)), UnityWebRequest.kHttpVerbPUT))
            {
                req.uploadHandler = new UploadHandlerRaw(fileData);
                // SendRequest reports progress while the upload runs and 1 at the end. The
                // response text is discarded, and the request is disposed afterwards.
                await SendRequest(session, req, onProgress);
            }
        }

        #endregion
    }
}
