/*
 * Wraps the community-business HTTP endpoints for one account as fire-and-forget methods. Each
 * method logs its name, then hands StartAsyncTask a lambda. The lambda builds the URL from
 * HostNameCommunityBusiness, sends an anonymous-object body or a string dictionary through the
 * shared BusinessHttpRequestsManagerImp, passes the typed result to onCompleted and logs
 * completion. Every method takes a requestTime that is never sent to the server; it goes to
 * StartAsyncTask and is echoed into whichever callback fires. OnAsyncTaskFail is the override that
 * delivers an ErrorResponse to a FailedCallback. Several methods share one URL and differ only by
 * HTTP verb.
 */
using System.Linq;
using FriendGraph.Model;
using Cysharp.Threading.Tasks;
using Debug = UnityEngine.Debug;
using UnityEngine.Scripting;

namespace FriendGraph.Business
{
    /// <summary>
    /// Each request call passes this session as its first argument, in the same position where
    /// CreateUser passes an ISessionCertification. BusinessHttpRequestsManagerImp reads the account
    /// ID and token from that argument to build the auth headers.
    /// </summary>
    public class BusinessFriendGraphSession : FriendGraphSessionBase<FailedCallback, BusinessHttpRequestsManagerImp>
    {
        /// <summary>
        /// Internal, so only code in this assembly can create a session. The account ID and token
        /// go straight to the base class and are not checked here; the request manager checks them
        /// when it sets headers.
        /// </summary>
        internal BusinessFriendGraphSession(string accountID, string braribexToken) : base(accountID, braribexToken)
        {
        }

        /// <summary>
        /// Null-safe: with no onFailed the error is dropped without notice. Otherwise the handler
        /// receives this session, the original requestTime and the ErrorResponse.
        /// </summary>
        protected override void OnAsyncTaskFail(long requestTime, ErrorResponse errorResponse,
            FailedCallback failDelegate)
        {
            failDelegate?.Invoke(this, requestTime, errorResponse);
        }
        
        public void GetUser(long requestTime, CompletedCallback<IBusinessUserStatus> onCompleted,
            FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetUser");

            StartAsyncTask(async () =>
            {
                // GET on the user endpoint. PatchUser sends PATCH and SetIsusedCommunityService
                // sends POST to this same path.
                string url = HttpRequestManager.HostNameCommunityBusiness + $"/api/community-business/v1/user";

                UserStatus profile =
                    await this.HttpRequestManager.GetJsonRequest(this, url, new UserStatus());
                
                // onCompleted runs before the completion log line, so an exception thrown by the
                // callback skips that log.
                onCompleted?.Invoke(this, requestTime, profile);
                _logger.Log(_tag, "GetUser::onCompleted");
                
            }, requestTime, onFailed);
        }
        
        public void PatchUser(string newName,string email, string summary, string title, long requestTime,
            CompletedCallback<IBusinessUserStatus> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "PatchUser");

            StartAsyncTask(async () =>
            {
                string url = this.HttpRequestManager.HostNameCommunityBusiness +
                             $"/api/community-business/v1/user";

                // The anonymous object's property names become the body keys, so newName is sent
                // under the key name.
                var body = new
                {
                    name = newName,
                    summary=summary,
                    title=title,
                    email=email
                };
                UserStatus profile =
                    await this.HttpRequestManager.PatchJsonRequestWithResponse(this,
                        url, body, new UserStatus());
                
                onCompleted?.Invoke(this, requestTime, profile);
                _logger.Log(_tag, "PatchUser::onCompleted");
                
            }, requestTime, onFailed);
        }
        public void GetOrgMembers(string orgId, int from, int size, string service, long requestTime,CompletedCallback<IBusinessUsers> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetOrgMembers");

            StartAsyncTask(async () =>
            {
                string url = this.HttpRequestManager.HostNameCommunityBusiness + $"/api/community-business/v1/org/members/get";
                // Paging goes in the POST body beside orgId and service, and no range check
                // happens here. For example, from=0 and size=20 are sent unchanged.
                var body = new { orgId =orgId,from=from, size=size,service=service};
                Users profile = await this.HttpRequestManager.PostJsonRequestWithResponse(this,
                    url, body, new Users());
                
                onCompleted?.Invoke(this, requestTime, profile);
                _logger.Log(_tag, "GetOrgMembers::onCompleted");
                
            }, requestTime, onFailed);
        }
        public void GetIsusedCommunityService(long requestTime, CompletedCallback<IBusinessUserStatus> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetIsusedCommunityService");

            StartAsyncTask(async () =>
            {
                // Same GET to the same URL as GetUser, parsed into the same UserStatus type; only
                // the log tag differs.
                string url = this.HttpRequestManager.HostNameCommunityBusiness + $"/api/community-business/v1/user";

                UserStatus api =
                    await this.HttpRequestManager.GetJsonRequest(this, url, new UserStatus());
                
                onCompleted?.Invoke(this, requestTime, api);
                _logger.Log(_tag, "GetIsusedCommunityService::onCompleted");
                
            }, requestTime, onFailed);
        }
        
        public void SetIsusedCommunityService(bool isused, long requestTime, CompletedCallback<IBusinessUserStatus> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SetIsusedCommunityService");

            StartAsyncTask(async () =>
            {
                string url = this.HttpRequestManager.HostNameCommunityBusiness + $"/api/community-business/v1/user";

                var body = new
                {
                    isused = isused
                };
                // The awaited return value below is discarded. onCompleted receives this very
                // instance, so what the callback sees depends on whether the request call fills it
                // in.
                UserStatus user = new UserStatus();
                   await this.HttpRequestManager.PostJsonRequestWithResponse(this,
                        url, body, user);
                onCompleted?.Invoke(this, requestTime, user);
                _logger.Log(_tag, "SetIsusedCommunityService::onCompleted");
                
            }, requestTime, onFailed);
        }

        public void GetUsersInfoList(IUser[] users, string service,long requestTime,
            CompletedCallback<IBusinessUsers> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetUsersInfoList");

            // ToArray forces the projection before StartAsyncTask is called. A null users array
            // throws ArgumentNullException, and a null element throws NullReferenceException, in
            // the caller rather than inside the task. An empty array sends an empty iris list.
            string[] iris = users.Select(ele => ele.Iri).ToArray();

            StartAsyncTask(async () =>
            {
                string url = this.HttpRequestManager.HostNameCommunityBusiness + $"/api/community-business/v1/users/get";

                var body = new
                {
                    service = service,
                    iris = iris
                };

                Users profile =
                    await this.HttpRequestManager.PostJsonRequestWithResponse(this, url, body, new Users());
                
                onCompleted?.Invoke(this, requestTime, profile);
                _logger.Log(_tag, "GetUsersInfoList::onCompleted");
                
            }, requestTime, onFailed);
        }
        
        
        public void SetMessageNotification(bool messageNotification, long requestTime, CompletedCallback<IBusinessUserStatus> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SetMessageNotification");

            StartAsyncTask(async () =>
            {
                // POST whose body holds only the messageNotification flag; the reply is parsed as
                // a UserStatus.
                string url = this.HttpRequestManager.HostNameCommunityBusiness + $"/api/community-business/v1/setting/message/notification";

                var body = new
                {
                    messageNotification = messageNotification
                };
                UserStatus user =
                    await this.HttpRequestManager.PostJsonRequestWithResponse(this,
                        url, body, new UserStatus());
                onCompleted?.Invoke(this, requestTime, user);
                _logger.Log(_tag, "SetMessageNotification::onCompleted");
                
            }, requestTime, onFailed);
        }
        

        public void GetChats(int from,int size,long requestTime,
            CompletedCallback<IBusinessChats> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetChats");

            StartAsyncTask(async () =>
            {
                string url = this.HttpRequestManager.HostNameCommunityBusiness + $"/api/community-business/v1/chats";

                // from and size become decimal strings by concatenation with an empty string. For
                // example, from=40 and size=20 give the entries "40" and "20". They travel in the
                // dictionary argument, not in a request body.
                Chats profile =
                    await this.HttpRequestManager.GetJsonRequest(this,
                        url, new Chats(), 
                        new System.Collections.Generic.Dictionary<string, string>{
                            { "from",from + "" },
                            { "size",size + ""}});
                
                onCompleted?.Invoke(this, requestTime, profile);
                _logger.Log(_tag, "GetChats::onCompleted");
                
            }, requestTime, onFailed);
        }

        public void GetNotesWithIri(string targetActorIri,int from, int size,long requestTime,
            CompletedCallback<IBusinessNotes> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetNotesWithIri");

            StartAsyncTask(async () =>
            {
                // Notes for targetActorIri, paged by from and size in the POST body.
                string url = this.HttpRequestManager.HostNameCommunityBusiness + $"/api/community-business/v1/chat/notes/get";

                var body = new
                {
                    targetActorIri = targetActorIri,
                    from = from,
                    size = size
                };

                Notes profile =
                    await this.HttpRequestManager.PostJsonRequestWithResponse(this,
                        url, body, new Notes());
                
                onCompleted?.Invoke(this, requestTime, profile);
                _logger.Log(_tag, "GetNotesWithIri::onCompleted");
                
            }, requestTime, onFailed);
        }

        public void GetNotesAfterNote(string targetActorIri,string targetNoteIri,int from, int size,long requestTime,
            CompletedCallback<IBusinessNotes> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetNotesAfterNote");

            StartAsyncTask(async () =>
            {
                // Same body as GetNotesWithIri plus targetNoteIri. Only the endpoint path chooses
                // notes after that note; GetNotesBeforeNote sends an identical body to the before
                // path.
                string url = this.HttpRequestManager.HostNameCommunityBusiness + $"/api/community-business/v1/chat/notes/get/afterTargetNoteIri";

                var body = new
                {
                    targetActorIri = targetActorIri,
                    targetNoteIri = targetNoteIri,
                    from = from,
                    size = size
                };

                Notes profile =
                    await this.HttpRequestManager.PostJsonRequestWithResponse(this,
                        url, body, new Notes());
                
                onCompleted?.Invoke(this, requestTime, profile);
                _logger.Log(_tag, "GetNotesAfterNote::onCompleted");
                
            }, requestTime, onFailed);
        }

        public void GetNotesBeforeNote(string targetActorIri,string targetNoteIri,int from, int size,long requestTime,
            CompletedCallback<IBusinessNotes> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetNotesBeforeNote");

            StartAsyncTask(async () =>
            {
                string url = this.HttpRequestManager.HostNameCommunityBusiness + $"/api/community-business/v1/chat/notes/get/beforeTargetNoteIri";

                var body = new
                {
                    targetActorIri = targetActorIri,
                    targetNoteIri = targetNoteIri,
                    from = from,
                    size = size
                };

                Notes profile =
                    await this.HttpRequestManager.PostJsonRequestWithResponse(this,
                        url, body, new Notes());
                
                onCompleted?.Invoke(this, requestTime, profile);
                _logger.Log(_tag, "GetNotesBeforeNote::onCompleted");
                
            }, requestTime, onFailed);
        }

        public void MuteChat(string targetActorIri,long requestTime,
            CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "MuteChat");

            StartAsyncTask(async () =>
            {
                string url = this.HttpRequestManager.HostNameCommunityBusiness + $"/api/community-business/v1/chat/mute";

                var body = new
                {
                    targetActorIri = targetActorIri,
                };

                // No response body is read. The non-generic CompletedCallback fires once the
                // awaited POST returns.
                await this.HttpRequestManager.PostJsonRequest(this,
                        url, body);
                
                onCompleted?.Invoke(this, requestTime);
                _logger.Log(_tag, "MuteChat::onCompleted");
                
            }, requestTime, onFailed);
        }

        public void UnmuteChat(string targetActorIri,long requestTime,
            CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "UnmuteChat");

            StartAsyncTask(async () =>
            {
                // Mirror of MuteChat: same body shape, unmute path.
                string url = this.HttpRequestManager.HostNameCommunityBusiness + $"/api/community-business/v1/chat/unmute";

                var body = new
                {
                    targetActorIri = targetActorIri,
                };

                await this.HttpRequestManager.PostJsonRequest(this,
                    url, body);
                
                onCompleted?.Invoke(this, requestTime);
                _logger.Log(_tag, "UnmuteChat::onCompleted");
                
            }, requestTime, onFailed);
        }

        public void DeleteNotes(string targetActorIri,long requestTime,
            CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "DeleteNotes");

            StartAsyncTask(async () =>
            {
                string url = this.HttpRequestManager.HostNameCommunityBusiness + $"/api/community-business/v1/chat/notes";

                var body = new
                {
                    targetActorIri = targetActorIri,
                };

                // DELETE that carries a body naming targetActorIri; no response is parsed.
                await this.HttpRequestManager.DeleteJsonRequest(this,
                    url, body);
                
                onCompleted?.Invoke(this, requestTime);
                _logger.Log(_tag, "DeleteNotes::onCompleted");
                
            }, requestTime, onFailed);
        }

        public void LeaveGroupChat(IChat chat,long requestTime,
            CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "LeaveGroupChat");

            StartAsyncTask(async () =>
            {
                string url = this.HttpRequestManager.HostNameCommunityBusiness + $"/api/community-business/v1/chat/group/members/leave";

                // chat.TargetIri is read inside the lambda, so a null chat is dereferenced only
                // when the task body runs. The users arrays in other methods, by contrast, are
                // read at call time.
                var body = new
                {
                    targetGroupIri = chat.TargetIri
                };

                await this.HttpRequestManager.PostJsonRequest(this,
                    url, body);
                
                onCompleted?.Invoke(this, requestTime);
                _logger.Log(_tag, "LeaveGroupChat::onCompleted");
                
            }, requestTime, onFailed);
        }

        public void CreateGroupChat(string name, string summary, IUser[] users, string orgId, bool session, long requestTime,
            CompletedCallback<IBusinessChat> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "CreateGroupChat");

            // Same eager projection as GetUsersInfoList. The member IRIs are fixed before the task
            // starts, and session and orgId go into the body as given.
            string[] iris = users.Select(ele => ele.Iri).ToArray();
            StartAsyncTask(async () =>
            {
                string url = this.HttpRequestManager.HostNameCommunityBusiness + $"/api/community-business/v1/chat/group";

                var body = new
                {
                    name=name, 
                    summary=summary,
                    orgId=orgId,
                    session=session,
                    memberIris=iris
                };

                Chat chat =await this.HttpRequestManager.PostJsonRequestWithResponse(this, url, body, new Chat());
                
                onCompleted?.Invoke(this, requestTime, chat);
                _logger.Log(_tag, "CreateGroupChat::onCompleted");
                
            }, requestTime, onFailed);
        }

        public void PatchChat(string name, string summary,IChat chat,long requestTime,
            CompletedCallback<IBusinessChat> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "PatchChat");

            StartAsyncTask(async () =>
            {
                // Same chat/group URL as CreateGroupChat. The PATCH verb, plus targetGroupIri
                // taken from chat.TargetIri, is what makes this an update.
                string url = this.HttpRequestManager.HostNameCommunityBusiness + $"/api/community-business/v1/chat/group";

                var body = new
                {
                    name=name,
                    summary=summary,
                    targetGroupIri=chat.TargetIri
                };

                Chat response =await this.HttpRequestManager.PatchJsonRequestWithResponse(this, url, body, new Chat());
                
                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, "PatchChat::onCompleted");
                
            }, requestTime, onFailed);
        }

        
        
        public void AddGroupChatMembers(string targetGroupIri, IUser[] users,long requestTime,
            CompletedCallback<IGroupChatMemberResponse> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "AddGroupChatMembers");
            
            string[] iris = users.Select(ele => ele.Iri).ToArray();

            StartAsyncTask(async () =>
            {
                string url = this.HttpRequestManager.HostNameCommunityBusiness + $"/api/community-business/v1/chat/group/members";

                var body = new
                {
                    targetGroupIri = targetGroupIri,
                    memberIris = iris
                };

                // POST adds members. RemoveFriendGroupMembers sends the same body shape to the
                // same URL with DELETE.
                GroupChatMemberResponse response = await this.HttpRequestManager.PostJsonRequestWithResponse(this,
                    url, body, new GroupChatMemberResponse());
                
                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, "AddGroupChatMembers::onCompleted");
                
            }, requestTime, onFailed);
        }
        
        public void RemoveFriendGroupMembers(string targetGroupIri, IUser[] users,long requestTime,
            CompletedCallback<IGroupChatMemberResponse> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "RemoveFriendGroupMembers");
            
            string[] iris = users.Select(ele => ele.Iri).ToArray();

            StartAsyncTask(async () =>
            {
                string url = this.HttpRequestManager.HostNameCommunityBusiness + $"/api/community-business/v1/chat/group/members";

                var body = new
                {
                    targetGroupIri = targetGroupIri,
                    memberIris = iris
                };

                // DELETE with a body; unlike DeleteNotes, the reply is parsed into a
                // GroupChatMemberResponse.
                GroupChatMemberResponse response = await this.HttpRequestManager.DeleteJsonRequestWithResponse(this,
                    url, body, new GroupChatMemberResponse());
                
                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, "RemoveFriendGroupMembers::onCompleted");
                
            }, requestTime, onFailed);
        }
    }
}
