/*
 * Exposes friend, friend-group, chat, note, presence, upload and user-setting requests as
 * callback-style methods on one session object. Each public method writes a log tag through the
 * inherited _logger, then gives the inherited StartAsyncTask a lambda that awaits one or more
 * HttpRequestManager calls, passing this session first. The same call also receives the caller's
 * requestTime and failure callback. On success the lambda gives the result to the completion
 * callback along with the session and the unchanged requestTime, so a caller can match replies to
 * requests. The methods return void, so results reach the caller only through callbacks.
 * GetFriendRequests and GetUserRelationship each combine two requests before answering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Cysharp.Threading.Tasks;

using FriendGraph.Model;

using UnityEngine;

#nullable enable

namespace FriendGraph
{
    /// <summary>
    /// The two type arguments set the failure callback type and the request manager type used by
    /// the base class. HttpRequestManager, _logger, _tag, AccountID and StartAsyncTask are not
    /// declared here, so they are inherited from that base.
    /// </summary>
    public class FriendGraphSession : FriendGraphSessionBase<FailedCallback, HttpRequestManager>
    {
        /// <summary>
        /// Because the constructor is internal, only code in the same assembly can create a
        /// session. Both strings go straight to the base constructor; nothing here stores or checks
        /// them.
        /// </summary>
        internal FriendGraphSession(string accountID, string braribexToken) : base(accountID, braribexToken) { }

        /// <summary>
        /// Override that receives a failed request's requestTime, its ErrorResponse and the failure
        /// callback that was given with the task. It calls that callback with this session and the
        /// original requestTime, so the failure reply has the same shape as a success reply. If
        /// failDelegate is null, the error goes no further from this method.
        /// </summary>
        protected override void OnAsyncTaskFail(long requestTime, ErrorResponse errorResponse, FailedCallback failDelegate)
        {
            if (failDelegate != null)
            {
                failDelegate.Invoke(this, requestTime, errorResponse);
            }
        }

        /// <summary>
        /// Creates a friend group from a display name, an array of member IRIs and a service
        /// string, all passed through unchanged. The group info the request manager returns goes to
        /// onCompleted. The method itself returns nothing, so a caller that needs the group must
        /// wait for the callback.
        /// </summary>
        public void CreateFriendGroup(string name, string[] memberIris, string service, long requestTime, CompletedCallback<IFriendGroupInfo> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "CreateFriendGroup");
            // The lambda, requestTime and onFailed are handed to StartAsyncTask together. The
            // lambda also captures requestTime and onCompleted, which is how the value given here
            // reaches the completion callback later.
            StartAsyncTask(async () =>
            {
                IFriendGroupInfo friend = await this.HttpRequestManager.CreateFriendGroup(this, name, memberIris, service);

                // Completion is optional. With a null onCompleted the request still runs, and only
                // the log line below marks that it finished.
                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, friend);
                }
                // This log line runs after onCompleted returns. If the callback throws inside the
                // lambda, the line is skipped and the exception stays inside the task given to
                // StartAsyncTask.
                _logger.Log(_tag, "CreateFriendGroup::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Fetches one friend group by ID within a service and reports its info. The result type
        /// matches CreateFriendGroup and RenameFriendGroup, so one handler can serve all three.
        /// </summary>
        public void GetFriendGroup(string groupID, string service, long requestTime, CompletedCallback<IFriendGroupInfo> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetFriendGroup");
            StartAsyncTask(async () =>
            {
                IFriendGroupInfo friend = await this.HttpRequestManager.GetFriendGroup(this, groupID, service);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, friend);
                }
                _logger.Log(_tag, "GetFriendGroup::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Lists the session's friend groups. Only the session is sent from here: there are no
        /// paging, keyword or service arguments, unlike SearchFriendGroup, which returns the same
        /// collection type.
        /// </summary>
        public void GetFriendGroupList(long requestTime, CompletedCallback<IDatas<IFriendGroup>> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetFriendGroupList");
            StartAsyncTask(async () =>
            {
                IDatas<IFriendGroup> datas = await this.HttpRequestManager.GetFriendGroupList(this);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, datas);
                }
                _logger.Log(_tag, "GetFriendGroupList::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Adds members, by IRI, to an existing group. The reply is a member-change response, the
        /// same type RemoveFriendGroupMembers and the group-chat member methods report.
        /// </summary>
        public void AddFriendGroupMembers(string groupID, string[] memberIris, long requestTime, CompletedCallback<IGroupChatMemberResponse> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "AddFriendGroupMembers");
            StartAsyncTask(async () =>
            {
                IGroupChatMemberResponse datas = await this.HttpRequestManager.AddFriendGroupMembers(this, groupID, memberIris);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, datas);
                }
                _logger.Log(_tag, "AddFriendGroupMembers::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Removes the listed member IRIs from a group. Its arguments and result type mirror
        /// AddFriendGroupMembers exactly, so only the request manager call differs.
        /// </summary>
        public void RemoveFriendGroupMembers(string groupID, string[] memberIris, long requestTime, CompletedCallback<IGroupChatMemberResponse> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "RemoveFriendGroupMembers");
            StartAsyncTask(async () =>
            {
                IGroupChatMemberResponse datas = await this.HttpRequestManager.RemoveFriendGroupMembers(this, groupID, memberIris);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, datas);
                }
                _logger.Log(_tag, "RemoveFriendGroupMembers::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Renames a group. The third parameter is named services and is forwarded as given, after
        /// the new name. The updated group info goes to onCompleted.
        /// </summary>
        public void RenameFriendGroup(string groupID, string name, string services, long requestTime, CompletedCallback<IFriendGroupInfo> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "RenameFriendGroup");
            StartAsyncTask(async () =>
            {
                IFriendGroupInfo datas = await this.HttpRequestManager.RenameFriendGroup(this, groupID, name, services);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, datas);
                }
                _logger.Log(_tag, "RenameFriendGroup::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Deletes a group by ID. The awaited call's result is not read, so the non-generic
        /// completion callback receives only the session and requestTime.
        /// </summary>
        public void RemoveFriendGroup(string groupID, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "RemoveFriendGroup");
            StartAsyncTask(async () =>
            {
                await this.HttpRequestManager.RemoveFriendGroup(this, groupID);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime);
                }
                _logger.Log(_tag, "RemoveFriendGroup::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Searches friend groups by keyword within a service. The result has the same
        /// IDatas&lt;IFriendGroup&gt; type as GetFriendGroupList.
        /// </summary>
        public void SearchFriendGroup(string keyword, string service, long requestTime, CompletedCallback<IDatas<IFriendGroup>> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SearchFriendGroup");
            StartAsyncTask(async () =>
            {
                IDatas<IFriendGroup> datas = await this.HttpRequestManager.SearchFriendGroup(this, keyword, service);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, datas);
                }
                _logger.Log(_tag, "SearchFriendGroup::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// This overload looks up group chats by one friend group ID. The overload below takes user
        /// IRIs instead. Both log the same tag text, so the logs alone do not show which overload
        /// ran.
        /// </summary>
        public void GetGroupChatsListWithSameMembers(string friendGroupID, long requestTime, CompletedCallback<IDatas<IGroupChatInfo>> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetGroupChatsListWithSameMembers");
            StartAsyncTask(async () =>
            {
                IDatas<IGroupChatInfo> datas = await this.HttpRequestManager.GetGroupChatsListWithSameMembers(this, friendGroupID);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, datas);
                }
                _logger.Log(_tag, "GetGroupChatsListWithSameMembers::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// This overload takes an array of user IRIs and passes it through without changing it. It
        /// calls the request manager method of the same name with that array.
        /// </summary>
        public void GetGroupChatsListWithSameMembers(string[] userIris, long requestTime, CompletedCallback<IDatas<IGroupChatInfo>> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetGroupChatsListWithSameMembers");
            StartAsyncTask(async () =>
            {
                IDatas<IGroupChatInfo> datas = await this.HttpRequestManager.GetGroupChatsListWithSameMembers(this, userIris);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, datas);
                }
                _logger.Log(_tag, "GetGroupChatsListWithSameMembers::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Marks the friend with this IRI as a favourite. No payload comes back to the caller, only
        /// the session and requestTime.
        /// </summary>
        public void AddFavoriteFriend(string friendIri, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "AddFavoriteFriend");
            StartAsyncTask(async () =>
            {
                await this.HttpRequestManager.AddFavoriteFriend(this, friendIri);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime);
                }
                _logger.Log(_tag, "AddFavoriteFriend::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Removes the friend with this IRI from favourites. It mirrors AddFavoriteFriend,
        /// including the payload-free completion callback.
        /// </summary>
        public void RemoveFavoriteFriend(string friendIri, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "RemoveFavoriteFriend");
            StartAsyncTask(async () =>
            {
                await this.HttpRequestManager.RemoveFavoriteFriend(this, friendIri);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime);
                }
                _logger.Log(_tag, "RemoveFavoriteFriend::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Lists favourite friends for a service. Each entry carries online information, in the
        /// same result type that SearchFavoriteFriends returns.
        /// </summary>
        public void GetFavoriteFriendsList(string service, long requestTime, CompletedCallback<IDatas<IUserOnLineInfoStatus>> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetFavoriteFriendsList");
            StartAsyncTask(async () =>
            {
                IDatas<IUserOnLineInfoStatus> datas = await this.HttpRequestManager.GetFavoriteFriendsList(this, service);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, datas);
                }
                _logger.Log(_tag, "GetFavoriteFriendsList::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Filters favourite friends. The keyword, onlineStatus and service strings are forwarded
        /// in that order, so swapping arguments at a call site would send the wrong filter.
        /// </summary>
        public void SearchFavoriteFriends(string keyword, string onlineStatus, string service, long requestTime, CompletedCallback<IDatas<IUserOnLineInfoStatus>> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SearchFavoriteFriends");
            StartAsyncTask(async () =>
            {
                IDatas<IUserOnLineInfoStatus> datas = await this.HttpRequestManager.SearchFavoriteFriends(this, keyword, onlineStatus, service);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, datas);
                }
                _logger.Log(_tag, "SearchFavoriteFriends::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Sets a nickname for the user with the given IRI. The user object the request manager
        /// returns is handed back unchanged.
        /// </summary>
        public void SetFriendNickName(string iri, string nickName, long requestTime, CompletedCallback<IUser> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SetFriendNickName");
            StartAsyncTask(async () =>
            {
                IUser datas = await this.HttpRequestManager.SetFriendNickName(this, iri, nickName);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, datas);
                }
                _logger.Log(_tag, "SetFriendNickName::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Sends the message-notification flag. The returned user status goes to onCompleted, the
        /// same type that SetListFriend and PatchUserName report.
        /// </summary>
        public void SetMessageNotification(bool messageNotification, long requestTime, CompletedCallback<IUserStatus> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SetMessageNotification");
            StartAsyncTask(async () =>
            {
                IUserStatus datas = await this.HttpRequestManager.SetMessageNotification(this, messageNotification);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, datas);
                }
                _logger.Log(_tag, "SetMessageNotification::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Sends the listFriend flag as given. The result handling is the same as
        /// SetMessageNotification.
        /// </summary>
        public void SetListFriend(bool listFriend, long requestTime, CompletedCallback<IUserStatus> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SetListFriend");
            StartAsyncTask(async () =>
            {
                IUserStatus datas = await this.HttpRequestManager.SetListFriend(this, listFriend);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, datas);
                }
                _logger.Log(_tag, "SetListFriend::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// friendIris is passed on as an IEnumerable and is not enumerated in this method. A lazy
        /// sequence is read only when the task reads it, so changes to its source before then show
        /// up in the request. GetUsersInfoList, by contrast, copies its input into an array before
        /// scheduling.
        /// </summary>
        public void GetFriendMutualFriends(IEnumerable<string> friendIris, string service, long requestTime, CompletedCallback<IDatas<IUserFriendInfos>> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetFriendMutualFriends");
            StartAsyncTask(async () =>
            {
                IDatas<IUserFriendInfos> datas = await this.HttpRequestManager.GetFriendMutualFriends(this, friendIris, service);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, datas);
                }
                _logger.Log(_tag, "GetFriendMutualFriends::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// The from and size values page the combined mutual-and-related friend list and go through
        /// unchanged. iris has the same deferred-enumeration behaviour as in
        /// GetFriendMutualFriends.
        /// </summary>
        public void GetFriendMutualFriendsAndRelatedFriends(int from, int size, IEnumerable<string> iris, string service, long requestTime, CompletedCallback<IDatas<IUserFriendInfos>> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetFriendMutualFriendsAndRelatedFriends");
            StartAsyncTask(async () =>
            {
                IDatas<IUserFriendInfos> datas = await this.HttpRequestManager.GetFriendMutualFriendsAndRelatedFriends(this, from, size, iris, service);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, datas);
                }
                _logger.Log(_tag, "GetFriendMutualFriendsAndRelatedFriends::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Changes the session user's name. The request manager's user-status result is returned to
        /// the caller.
        /// </summary>
        public void PatchUserName(string newName, long requestTime, CompletedCallback<IUserStatus> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "PatchUserName");
            StartAsyncTask(async () =>
            {
                IUserStatus datas = await this.HttpRequestManager.PatchUserName(this, newName);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, datas);
                }
                _logger.Log(_tag, "PatchUserName::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Pages the friend list with from and size. service is optional and its null default is
        /// forwarded as is, so the request manager decides what a missing service means.
        /// </summary>
        public void GetFriendList(int from, int size, long requestTime, CompletedCallback<IUsers> onCompleted, FailedCallback onFailed, string? service = null)
        {
            _logger.Log(_tag, "GetFriendList");
            StartAsyncTask(async () =>
            {
                IUsers users = await this.HttpRequestManager.GetFriendList(this, from, size, service);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, users);
                }
                _logger.Log(_tag, "GetFriendList::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// The request manager returns the concrete UserProfile type. The completion callback is
        /// typed on IUserProfile, so callers see only the interface.
        /// </summary>
        public void GetUserProfile(IUserRelationship user, long requestTime, CompletedCallback<IUserProfile> onCompleted, FailedCallback onFailed, string? service = null)
        {
            _logger.Log(_tag, "GetUserProfile");
            StartAsyncTask(async () =>
            {
                UserProfile userProfile = await this.HttpRequestManager.GetUserProfile(this, user, service);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, userProfile);
                }
                _logger.Log(_tag, "GetUserProfile::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Removes a friendship with the given relationship object. The call returns no payload and
        /// only confirms completion.
        /// </summary>
        public void RemoveFriend(IUserRelationship user, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "RemoveFriend");
            StartAsyncTask(async () =>
            {
                await this.HttpRequestManager.RemoveFriend(this, user);
                if (onCompleted != null)
                {
                    onCompleted(this, requestTime);
                }
                _logger.Log(_tag, "RemoveFriend::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Sends a friend request through the request manager's SendFndReq method. As with the
        /// other relationship actions, the callback carries no payload.
        /// </summary>
        public void SendFriendRequest(IUserRelationship user, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SendFriendRequest");
            StartAsyncTask(async () =>
            {
                await this.HttpRequestManager.SendFndReq(this, user);
                if (onCompleted != null)
                {
                    onCompleted(this, requestTime);
                }
                _logger.Log(_tag, "SendFriendRequest::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Withdraws a friend request this user sent earlier. It has the same argument and callback
        /// shape as SendFriendRequest.
        /// </summary>
        public void UndoSendFriendRequest(IUserRelationship user, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "UndoSendFriendRequest");
            StartAsyncTask(async () =>
            {
                await this.HttpRequestManager.UndoSendFriendRequest(this, user);
                if (onCompleted != null)
                {
                    onCompleted(this, requestTime);
                }
                _logger.Log(_tag, "UndoSendFriendRequest::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Pages friend requests received by this user, using from and size. GetFriendRequests also
        /// calls this method with its receive-side paging values.
        /// </summary>
        public void GetReceivedFriendRequests(int from, int size, long requestTime, CompletedCallback<IUsers> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetReceivedFriendRequests");
            StartAsyncTask(async () =>
            {
                IUsers users = await this.HttpRequestManager.GetReceivedFriendRequests(this, from, size);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, users);
                }
                _logger.Log(_tag, "GetReceivedFriendRequests::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Pages friend requests this user has sent. GetFriendRequests calls this method with its
        /// send-side paging values.
        /// </summary>
        public void GetSendedFriendRequests(int from, int size, long requestTime, CompletedCallback<IUsers> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetSendedFriendRequests");
            StartAsyncTask(async () =>
            {
                IUsers users = await this.HttpRequestManager.GetSendedFriendRequests(this, from, size);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, users);
                }
                _logger.Log(_tag, "GetSendedFriendRequests::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Fetches sent and received friend requests at the same time and reports both in one
        /// object. It starts the two single-list methods, each as its own task with private
        /// callbacks, then starts a third task that waits for both before answering the caller. All
        /// three tasks share the caller's requestTime, but only the third one uses the caller's
        /// callbacks.
        /// </summary>
        public void GetFriendRequests(int fromSend, int sizeSend, int fromReceive, int sizeReceive, long requestTime, CompletedCallback<IFriendSendReceiveRequests> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetFriendRequests");
            // A single result object captured by both success callbacks. Each sub-request fills
            // only its own property: Receive or Send.
            FriendSendReceiveRequests friendSendReceiveRequests = new FriendSendReceiveRequests();
            // isSended, isReceived and failure are locals captured by closures, so the two
            // sub-request callbacks and the waiting task all read and write the same variables.
            bool isSended = false;
            bool isReceived = false;
            ErrorResponse? failure = null;

            // The received list is requested first. Its callbacks ignore the session and time
            // arguments they get, because the outer closure already has what it needs.
            this.GetReceivedFriendRequests(fromReceive, sizeReceive, requestTime, delegate (FriendGraphSession s, long t, IUsers res)
            {
                friendSendReceiveRequests.Receive = res;
                isReceived = true;
            }, delegate (FriendGraphSession s, long t, ErrorResponse e)
            {
                // A failure still sets isReceived, so the waiting task can finish. Without this, a
                // failed sub-request would leave the wait unfinished.
                failure = e;
                isReceived = true;
            });
            // The sent list is requested second, with its own paging values. Its callbacks follow
            // the same pattern as the received ones.
            this.GetSendedFriendRequests(fromSend, sizeSend, requestTime, delegate (FriendGraphSession s, long t, IUsers res)
            {
                friendSendReceiveRequests.Send = res;
                isSended = true;
            }, delegate (FriendGraphSession s, long t, ErrorResponse e)
            {
                // Both failure callbacks write the same variable. If both sub-requests fail, the
                // error that arrives last is the one left in failure.
                failure = e;
                isSended = true;
            });

            // The waiting task is given the caller's onFailed. This is the only path by which a
            // sub-request failure can reach the caller.
            StartAsyncTask(async () =>
            {
                // UniTask.WaitUntil checks the condition on each player-loop update. The wait ends
                // only after both flags are set, whether by success or failure. For example,
                // received succeeds in one frame and sent fails two frames later: the wait ends on
                // that later check, and failure is then non-null.
                await UniTask.WaitUntil(() => isSended && isReceived);
                if (failure != null)
                {
                    // The recorded error is wrapped in ErrorResponseException and thrown inside
                    // the task given to StartAsyncTask, together with the caller's onFailed. The
                    // caller's onFailed is not called directly here.
                    throw new ErrorResponseException(failure);
                }

                // Unlike the other methods, this one logs completion before calling onCompleted.
                _logger.Log(_tag, "GetFriendRequests::onCompleted");
                if (onCompleted != null)
                {
                    // On this path both sub-requests have succeeded, so Send and Receive are both
                    // set.
                    onCompleted(this, requestTime, friendSendReceiveRequests);
                }
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Accepts a friend request through AcceptFndReq. There is no payload, only confirmation.
        /// </summary>
        public void AcceptFriendRequest(IUserRelationship user, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "AcceptFriendRequest");
            StartAsyncTask(async () =>
            {
                await this.HttpRequestManager.AcceptFndReq(this, user);
                if (onCompleted != null)
                {
                    onCompleted(this, requestTime);
                }
                _logger.Log(_tag, "AcceptFriendRequest::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Rejects a friend request through RejectFndReq. It has the same shape as
        /// AcceptFriendRequest.
        /// </summary>
        public void RejectFriendRequest(IUserRelationship user, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "RejectFriendRequest");
            StartAsyncTask(async () =>
            {
                await this.HttpRequestManager.RejectFndReq(this, user);
                if (onCompleted != null)
                {
                    onCompleted(this, requestTime);
                }
                _logger.Log(_tag, "RejectFriendRequest::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Pages the notes of the target IRI, using from and size.
        /// </summary>
        public void GetNotesWithIri(string targetIri, int from, int size, long requestTime, CompletedCallback<INotes> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetNotesWithIri");
            StartAsyncTask(async () =>
            {
                INotes notes = await this.HttpRequestManager.GetNotesWithIri(this, targetIri, from, size);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, notes);
                }
                _logger.Log(_tag, "GetNotesWithIri::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Pages notes that come after noteIri in the target's notes. The arguments are forwarded
        /// in the order target, note, from, size.
        /// </summary>
        public void GetNotesAfterNote(string targetIri, string noteIri, int from, int size, long requestTime, CompletedCallback<INotes> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetNotesAfterNote");
            StartAsyncTask(async () =>
            {
                INotes notes = await this.HttpRequestManager.GetNotesAfterNote(this, targetIri, noteIri, from, size);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, notes);
                }
                _logger.Log(_tag, "GetNotesAfterNote::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// The counterpart of GetNotesAfterNote for notes before noteIri, with identical arguments.
        /// </summary>
        public void GetNotesBeforeNote(string targetIri, string noteIri, int from, int size, long requestTime, CompletedCallback<INotes> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetNotesBeforeNote");
            StartAsyncTask(async () =>
            {
                INotes notes = await this.HttpRequestManager.GetNotesBeforeNote(this, targetIri, noteIri, from, size);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, notes);
                }
                _logger.Log(_tag, "GetNotesBeforeNote::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Pages the session's chat list with from and size.
        /// </summary>
        public void GetChats(int from, int size, long requestTime, CompletedCallback<IChats> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetChats");
            StartAsyncTask(async () =>
            {
                IChats chats = await this.HttpRequestManager.GetChats(this, from, size);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, chats);
                }
                _logger.Log(_tag, "GetChats::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Fetches one chat by the IRI of its target.
        /// </summary>
        public void GetChat(string targetIri, long requestTime, CompletedCallback<IChat> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetChat");
            StartAsyncTask(async () =>
            {
                IChat chat = await this.HttpRequestManager.GetChat(this, targetIri);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, chat);
                }
                _logger.Log(_tag, "GetChat::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Creates a group chat from a name, a summary and an array of relationship objects. The
        /// created chat is returned.
        /// </summary>
        public void CreateGroupChat(string name, string summary, IUserRelationship[] users, long requestTime, CompletedCallback<IChat> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "CreateGroupChat");
            StartAsyncTask(async () =>
            {
                IChat chat = await this.HttpRequestManager.CreateGroupChat(this, name, summary, users);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, chat);
                }
                _logger.Log(_tag, "CreateGroupChat::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Posts the text msg as a note to the target IRI. No payload is returned. File notes go
        /// through CreateFileNote instead.
        /// </summary>
        public void CreateNote(string targetIri, string msg, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "CreateNote");
            StartAsyncTask(async () =>
            {
                await this.HttpRequestManager.CreateNote(this, targetIri, msg);
                if (onCompleted != null)
                {
                    onCompleted(this, requestTime);
                }
                _logger.Log(_tag, "CreateNote::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Removes one user from a group chat. The member-change response is passed back.
        /// </summary>
        public void RemoveGroupChatMember(IChat chat, IUserRelationship user, long requestTime, CompletedCallback<IGroupChatMemberResponse> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "RemoveGroupChatMember");
            StartAsyncTask(async () =>
            {
                IGroupChatMemberResponse response = await this.HttpRequestManager.RemoveGroupChatMember(this, chat, user);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, response);
                }
                _logger.Log(_tag, "RemoveGroupChatMember::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Adds several users to a group chat in one request. The result type is the same as
        /// RemoveGroupChatMember.
        /// </summary>
        public void CreateGroupChatMember(IChat chat, IUserRelationship[] users, long requestTime, CompletedCallback<IGroupChatMemberResponse> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "CreateGroupChatMember");
            StartAsyncTask(async () =>
            {
                IGroupChatMemberResponse response = await this.HttpRequestManager.CreateGroupChatMember(this, chat, users);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, response);
                }
                _logger.Log(_tag, "CreateGroupChatMember::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// The caller passes name, summary, chat, but the request manager receives chat, name,
        /// summary. Keep this reordering in mind when changing either signature.
        /// </summary>
        public void PatchChat(string name, string summary, IChat chat, long requestTime, CompletedCallback<IChat> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "PatchChat");
            StartAsyncTask(async () =>
            {
                IChat response = await this.HttpRequestManager.PatchChat(this, chat, name, summary);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, response);
                }
                _logger.Log(_tag, "PatchChat::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// The caller passes chat, from, size; the request manager receives from, size, chat.
        /// </summary>
        public void GetGroupChatMembers(IChat chat, int from, int size, long requestTime, CompletedCallback<IUsers> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetGroupChatMembers");

            StartAsyncTask(async () =>
            {
                IUsers response = await this.HttpRequestManager.GetGroupChatMembers(this, from, size, chat);

                // UniTask.Yield moves the rest of the lambda to a later player-loop update, so
                // onCompleted runs at least one update after the response arrives. No other method
                // in this class does this.
                await UniTask.Yield();
                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, response);
                }
                _logger.Log(_tag, "GetGroupChatMembers::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Leaves a group chat. Only completion is reported.
        /// </summary>
        public void LeaveGroupChat(IChat chat, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "LeaveGroupChat");
            StartAsyncTask(async () =>
            {
                await this.HttpRequestManager.LeaveGroupChat(this, chat);
                if (onCompleted != null)
                {
                    onCompleted(this, requestTime);
                }
                _logger.Log(_tag, "LeaveGroupChat::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Marks notes read in a target using the given note object. Only completion is reported.
        /// </summary>
        public void ReadNotes(string targetIri, INote note, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "ReadNotes");
            StartAsyncTask(async () =>
            {
                await this.HttpRequestManager.ReadNotes(this, targetIri, note);
                if (onCompleted != null)
                {
                    onCompleted(this, requestTime);
                }
                _logger.Log(_tag, "ReadNotes::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Searches group chats by name, with paging.
        /// </summary>
        public void SearchGroupChatsName(string keyword, int from, int size, long requestTime, CompletedCallback<IChats> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SearchGroupChatsName");
            StartAsyncTask(async () =>
            {
                IChats chats = await this.HttpRequestManager.SearchGroupChatsName(this, keyword, from, size);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, chats);
                }
                _logger.Log(_tag, "SearchGroupChatsName::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Searches private chats by name. It has the same arguments and result type as
        /// SearchGroupChatsName.
        /// </summary>
        public void SearchPrivateChatsName(string keyword, int from, int size, long requestTime, CompletedCallback<IChats> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SearchPrivateChatsName");
            StartAsyncTask(async () =>
            {
                IChats chats = await this.HttpRequestManager.SearchPrivateChatsName(this, keyword, from, size);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, chats);
                }
                _logger.Log(_tag, "SearchPrivateChatsName::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Searches note content, but the result type is IChats, the same as the chat searches, not
        /// INotes.
        /// </summary>
        public void SearchNotesContent(string keyword, int from, int size, long requestTime, CompletedCallback<IChats> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SearchNotesContent");
            StartAsyncTask(async () =>
            {
                IChats chats = await this.HttpRequestManager.SearchNotesContent(this, keyword, from, size);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, chats);
                }
                _logger.Log(_tag, "SearchNotesContent::onCompleted");
            }, requestTime, onFailed);
        }


        /// <summary>
        /// Searches friends by ID keyword with paging. The optional service argument defaults to
        /// null and is forwarded as is.
        /// </summary>
        public void SearchFriendsByID(string keyword, int from, int size, long requestTime, CompletedCallback<IUsers> onCompleted, FailedCallback onFailed, string? service = null)
        {
            _logger.Log(_tag, "SearchFriendsByID");
            StartAsyncTask(async () =>
            {
                IUsers users = await this.HttpRequestManager.SearchFriendsByID(this, keyword, from, size, service);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, users);
                }
                _logger.Log(_tag, "SearchFriendsByID::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Searches friends by keyword. Its shape is the same as SearchFriendsByID.
        /// </summary>
        public void SearchFriends(string keyword, int from, int size, long requestTime, CompletedCallback<IUsers> onCompleted, FailedCallback onFailed, string? service = null)
        {
            _logger.Log(_tag, "SearchFriends");
            StartAsyncTask(async () =>
            {
                IUsers users = await this.HttpRequestManager.SearchFriends(this, keyword, from, size, service);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, users);
                }
                _logger.Log(_tag, "SearchFriends::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Searches users who are not friends. It uses the same argument pattern as the friend
        /// searches.
        /// </summary>
        public void SearchUnfriends(string keyword, int from, int size, long requestTime, CompletedCallback<IUsers> onCompleted, FailedCallback onFailed, string? service = null)
        {
            _logger.Log(_tag, "SearchUnfriends");
            StartAsyncTask(async () =>
            {
                IUsers users = await this.HttpRequestManager.SearchUnfriends(this, keyword, from, size, service);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, users);
                }
                _logger.Log(_tag, "SearchUnfriends::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Searches all users with keyword, paging and an optional service.
        /// </summary>
        public void SearchUsers(string keyword, int from, int size, long requestTime, CompletedCallback<IUsers> onCompleted, FailedCallback onFailed, string? service = null)
        {
            _logger.Log(_tag, "SearchUsers");
            StartAsyncTask(async () =>
            {
                IUsers users = await this.HttpRequestManager.SearchUsers(this, keyword, from, size, service);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, users);
                }
                _logger.Log(_tag, "SearchUsers::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Searches received friend requests by keyword. There is no service argument here.
        /// </summary>
        public void SearchReceivedFriendRequests(string keyword, int from, int size, long requestTime, CompletedCallback<IUsers> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SearchReceivedFriendRequests");
            StartAsyncTask(async () =>
            {
                IUsers users = await this.HttpRequestManager.SearchReceivedFriendRequests(this, keyword, from, size);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, users);
                }
                _logger.Log(_tag, "SearchReceivedFriendRequests::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Searches sent friend requests by keyword. It mirrors SearchReceivedFriendRequests.
        /// </summary>
        public void SearchSendedFriendRequests(string keyword, int from, int size, long requestTime, CompletedCallback<IUsers> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SearchSendedFriendRequests");
            StartAsyncTask(async () =>
            {
                IUsers users = await this.HttpRequestManager.SearchSendedFriendRequests(this, keyword, from, size);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, users);
                }
                _logger.Log(_tag, "SearchSendedFriendRequests::onCompleted");

            }, requestTime, onFailed);
        }

        /// <summary>
        /// Fetches the current user's relationship record. Only the session and service are passed,
        /// and the concrete UserRelationship is returned through the interface type.
        /// </summary>
        public void GetCurrentUser(long requestTime, CompletedCallback<IUserRelationship> onCompleted, FailedCallback onFailed, string? service = null)
        {
            _logger.Log(_tag, "GetCurrentUser");
            StartAsyncTask(async () =>
            {
                _ = AccountID;
                UserRelationship user = await this.HttpRequestManager.GetUser(this, service);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, user);
                }
                _logger.Log(_tag, "GetCurrentUser::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Reads whether the community service is in use. Only the session is sent.
        /// </summary>
        public void GetIsusedCommunityService(long requestTime, CompletedCallback<ICommunityServiceUsed> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetIsusedCommunityService");
            StartAsyncTask(async () =>
            {
                _ = AccountID;
                ICommunityServiceUsed user = await this.HttpRequestManager.GetIsusedCommunityService(this);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, user);
                }
                _logger.Log(_tag, "GetIsusedCommunityService::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Sends _isUsed and returns the same result type as GetIsusedCommunityService, so both can
        /// share one handler.
        /// </summary>
        public void SetIsusedCommunityService(bool _isUsed, long requestTime, CompletedCallback<ICommunityServiceUsed> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SetIsusedCommunityService");
            StartAsyncTask(async () =>
            {
                _ = AccountID;
                ICommunityServiceUsed user = await this.HttpRequestManager.SetIsusedCommunityService(this, _isUsed);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, user);
                }
                _logger.Log(_tag, "SetIsusedCommunityService::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Sends the searchable flag. The updated setting is reported back.
        /// </summary>
        public void UpdateUserSearchable(bool searchable, long requestTime, CompletedCallback<IUserSearchable> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "UpdateUserSearchable");
            StartAsyncTask(async () =>
            {
                IUserSearchable userSearchable = await this.HttpRequestManager.UpdateUserSearchable(this, searchable);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, userSearchable);
                }
                _logger.Log(_tag, "UpdateUserSearchable::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// The request manager's bool result is passed to onCompleted unchanged. The local holding
        /// it is named userSearchable but holds the delete call's result.
        /// </summary>
        public void DeleteUser(long requestTime, CompletedCallback<bool> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "DeleteUser");
            StartAsyncTask(async () =>
            {
                bool userSearchable = await this.HttpRequestManager.DeleteUser(this);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, userSearchable);
                }
                _logger.Log(_tag, "DeleteUser::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Fetches online info for the given users. Their IRIs are extracted before the task
        /// starts.
        /// </summary>
        public void GetUsersInfoList(IUser[] users, string _service, long requestTime, CompletedCallback<UserOnLineInfoList> completed, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetUsersInfoList");
            // This line runs in the caller, before scheduling. A null users array makes Select
            // throw ArgumentNullException, and a null element throws NullReferenceException during
            // ToArray; neither reaches onFailed. For example, three users give a three-element IRI
            // array in the same order.
            string[] iris = users.Select(ele => ele.Iri).ToArray();
            StartAsyncTask(async () =>
            {
                UserOnLineInfoList infoList = await this.HttpRequestManager.GetUsersInfoList(this, iris, _service);

                if (completed != null)
                {
                    completed(this, requestTime, infoList);
                }
                _logger.Log(_tag, "GetUsersInfoList::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Builds one user's relationship from two sequential requests: first online info for the
        /// IRI, then relationships derived from that info.
        /// </summary>
        public void GetUserRelationship(string targetUserIri, long requestTime, CompletedCallback<IUserRelationship> onCompleted, FailedCallback onFailed, string? _service = null)
        {
            _logger.Log(_tag, "GetUserRelationship");
            // The single IRI is wrapped in a one-element array so the list-based info request can
            // be reused.
            string[] iris = new string[] { targetUserIri };
            StartAsyncTask(async () =>
            {
                UserOnLineInfoList infoList = await this.HttpRequestManager.GetUsersInfoList(this, iris, _service);
                // The second request depends on infoList.Data from the first, so the two calls
                // cannot run at the same time.
                IEnumerable<UserRelationship> relationships = await this.HttpRequestManager.GetUsersRelationships(this, infoList.Data, _service);

                // One IRI should give exactly one relationship. Zero or several results both take
                // the else branch. For example, an empty reply gives Count() == 0 and produces an
                // SDK_ERROR.
                if (relationships.Count() == 1)
                {
                    if (onCompleted != null)
                    {
                        onCompleted(this, requestTime, relationships.First());
                    }
                    _logger.Log(_tag, "GetUserRelationship::onCompleted");
                }
                else
                {
                    // The error is built here rather than received from the server. errorType is
                    // SDK_ERROR, and Code is the enum name string of InternalError.
                    ErrorResponse errorResponse = new ErrorResponse();
                    errorResponse.errorType = ErrorResponse.ErrorType.SDK_ERROR;
                    errorResponse.Code = SDKErrorCodes.InternalError.ToString();
                    // This branch calls onFailed directly inside the lambda, not through
                    // OnAsyncTaskFail, and it also checks for null.
                    if (onFailed != null)
                    {
                        onFailed(this, requestTime, errorResponse);
                    }
                    // The failure log includes requestTime, so a failure can be matched to its
                    // request in the logs.
                    _logger.Log(_tag, "GetUserRelationship: ErrorResponseException: requestTime: " + requestTime.ToString());
                }
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Sends a heartbeat for a service. The reported status is returned.
        /// </summary>
        public void SendHeartBeat(string _service, long requestTime, CompletedCallback<IUserHeartBeatStatus> completed, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SendHeartBeat");
            StartAsyncTask(async () =>
            {
                IUserHeartBeatStatus status = await this.HttpRequestManager.SendHeartBeat(this, _service);

                if (completed != null)
                {
                    completed(this, requestTime, status);
                }
                _logger.Log(_tag, "SendHeartBeat::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Unlike GetUsersInfoList, this method passes the IUser array itself to the request
        /// manager without extracting IRIs.
        /// </summary>
        public void GetUsersOnlineLocationsAndStatuses(IUser[] users, string _service, long requestTime, CompletedCallback<OnlineLocationsAndStatuses> completed, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetUsersOnlineLocationsAndStatuses");
            StartAsyncTask(async () =>
            {
                OnlineLocationsAndStatuses statuses = await this.HttpRequestManager.GetUsersOnlineLocationsAndStatuses(this, users, _service);

                if (completed != null)
                {
                    completed(this, requestTime, statuses);
                }
                _logger.Log(_tag, "GetUsersOnlineLocationsAndStatuses::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Four strings are forwarded in the order location, status, location URL, service.
        /// Swapping them would send values to the wrong fields.
        /// </summary>
        public void SetUserOnlineLocationAndStatus(string _onlineLocation, string _onlineStatus, string _onlineLocationUrl, string _service, long requestTime, CompletedCallback completed, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SetUserOnlineLocationAndStatus");
            StartAsyncTask(async () =>
            {
                await this.HttpRequestManager.SetUserOnlineLocationAndStatus(this, _onlineLocation, _onlineStatus, _onlineLocationUrl, _service);
                if (completed != null)
                {
                    completed(this, requestTime);
                }
                _logger.Log(_tag, "SetUserOnlineLocationAndStatus::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Sends whether the online location may be shown. The response object comes back.
        /// </summary>
        public void SetUserShowLocationSetting(bool showOnlineLocation, long requestTime, CompletedCallback<ShowOnlineLocationResp> completed, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SetUserShowLocationSetting");
            StartAsyncTask(async () =>
            {
                ShowOnlineLocationResp response = await this.HttpRequestManager.SetUserShowLocationSetting(this, showOnlineLocation);

                if (completed != null)
                {
                    completed(this, requestTime, response);
                }
                _logger.Log(_tag, "SetUserShowLocationSetting::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Sends whether the online status may be shown. It mirrors SetUserShowLocationSetting.
        /// </summary>
        public void SetUserShowStatusSetting(bool showOnlineStatus, long requestTime, CompletedCallback<ShowOnlineStatusResp> completed, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SetUserShowStatusSetting");
            StartAsyncTask(async () =>
            {
                ShowOnlineStatusResp response = await this.HttpRequestManager.SetUserShowStatusSetting(this, showOnlineStatus);

                if (completed != null)
                {
                    completed(this, requestTime, response);
                }
                _logger.Log(_tag, "SetUserShowStatusSetting::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Hides a chat by IRI. Only completion is reported.
        /// </summary>
        public void HideChat(string chatIri, long requestTime, CompletedCallback completed, FailedCallback onFailed)
        {
            _logger.Log(_tag, "HideChat");
            StartAsyncTask(async () =>
            {
                await this.HttpRequestManager.HideChat(this, chatIri);
                if (completed != null)
                {
                    completed(this, requestTime);
                }
                _logger.Log(_tag, "HideChat::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Mutes a chat by IRI. GetMutedChats lists the chats muted this way.
        /// </summary>
        public void MuteChat(string chatIri, long requestTime, CompletedCallback completed, FailedCallback onFailed)
        {
            _logger.Log(_tag, "MuteChat");
            StartAsyncTask(async () =>
            {
                await this.HttpRequestManager.MuteChat(this, chatIri);
                if (completed != null)
                {
                    completed(this, requestTime);
                }
                _logger.Log(_tag, "MuteChat::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Unmutes a chat by IRI. It is the reverse of MuteChat, with the same shape.
        /// </summary>
        public void UnmuteChat(string chatIri, long requestTime, CompletedCallback completed, FailedCallback onFailed)
        {
            _logger.Log(_tag, "UnmuteChat");
            StartAsyncTask(async () =>
            {
                await this.HttpRequestManager.UnmuteChat(this, chatIri);
                if (completed != null)
                {
                    completed(this, requestTime);
                }
                _logger.Log(_tag, "UnmuteChat::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Pages muted chats with from and size.
        /// </summary>
        public void GetMutedChats(int from, int size, long requestTime, CompletedCallback<IChats> completed, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetMutedChats");
            StartAsyncTask(async () =>
            {
                IChats chats = await this.HttpRequestManager.GetMutedChats(this, from, size);

                if (completed != null)
                {
                    completed(this, requestTime, chats);
                }
                _logger.Log(_tag, "GetMutedChats::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// In this method service comes before requestTime, and it is required rather than optional
        /// as in SearchUsers.
        /// </summary>
        public void SearchUsersSameLocation(string keyword, int from, int size, string service, long requestTime, CompletedCallback<IUsers> completed, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SearchUsersSameLocation");
            StartAsyncTask(async () =>
            {
                IUsers users = await this.HttpRequestManager.SearchUsersSameLocation(this, keyword, from, size, service);

                if (completed != null)
                {
                    completed(this, requestTime, users);
                }
                _logger.Log(_tag, "SearchUsersSameLocation::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Searches online users. Its argument order is the same as SearchUsersSameLocation.
        /// </summary>
        public void SearchUsersOnline(string keyword, int from, int size, string service, long requestTime, CompletedCallback<IUsers> completed, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SearchUsersOnline");
            StartAsyncTask(async () =>
            {
                IUsers users = await this.HttpRequestManager.SearchUsersOnline(this, keyword, from, size, service);

                if (completed != null)
                {
                    completed(this, requestTime, users);
                }
                _logger.Log(_tag, "SearchUsersOnline::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// A combined chat search by keyword, with paging.
        /// </summary>
        public void SearchMixChats(string keyword, int from, int size, long requestTime, CompletedCallback<IChats> completed, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SearchMixChats");
            StartAsyncTask(async () =>
            {
                IChats chats = await this.HttpRequestManager.SearchMixChats(this, keyword, from, size);

                if (completed != null)
                {
                    completed(this, requestTime, chats);
                }
                _logger.Log(_tag, "SearchMixChats::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Uploads raw bytes under fileKey. Progress and completion are reported through separate
        /// callbacks.
        /// </summary>
        public void UploadImage(string fileKey, byte[] fileData, long requestTime, CompletedCallback<string> onCompleted, FailedCallback onFailed, ProgressCallback onProgress)
        {
            _logger.Log(_tag, "UploadImage");
            StartAsyncTask(async () =>
            {
                // Each progress value from the request manager is forwarded with the session and
                // requestTime. The value returned by the upload call is not read.
                await this.HttpRequestManager.UploadImage(this, fileKey, fileData, (float progress) =>
                {
                    // onProgress is checked on every report, so a null progress callback is
                    // allowed.
                    if (onProgress != null)
                    {
                        onProgress(this, requestTime, progress);
                    }
                });

                if (onCompleted != null)
                {
                    // The caller's own fileKey is echoed back as the result; it is not a value
                    // returned by the server.
                    onCompleted(this, requestTime, fileKey);
                }
                _logger.Log(_tag, "UploadImage::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Posts file entries as a note to a target. The log tags say CreateMediaNote, not the
        /// method name.
        /// </summary>
        public void CreateFileNote(string targetIri, FileNodeData[] files, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "CreateMediaNote");
            StartAsyncTask(async () =>
            {
                await this.HttpRequestManager.CreateFileNote(this, targetIri, files);
                if (onCompleted != null)
                {
                    onCompleted(this, requestTime);
                }
                _logger.Log(_tag, "CreateMediaNote::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Sends the uploadAccept flag. The updated upload setting is returned.
        /// </summary>
        public void SetUploadSetting(bool uploadAccept, long requestTime, CompletedCallback<IUserUploadSetting> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SetUploadSetting");
            StartAsyncTask(async () =>
            {
                IUserUploadSetting uploadSetting = await this.HttpRequestManager.SetUploadSetting(this, uploadAccept);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, uploadSetting);
                }
                _logger.Log(_tag, "SetUploadSetting::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Reads the current upload setting. Its result type is the same as SetUploadSetting.
        /// </summary>
        public void GetUploadSetting(long requestTime, CompletedCallback<IUserUploadSetting> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetUploadSetting");
            StartAsyncTask(async () =>
            {
                IUserUploadSetting uploadSetting = await this.HttpRequestManager.GetUploadSetting(this);

                if (onCompleted != null)
                {
                    onCompleted(this, requestTime, uploadSetting);
                }
                _logger.Log(_tag, "GetUploadSetting::onCompleted");
            }, requestTime, onFailed);
        }
    }
}
