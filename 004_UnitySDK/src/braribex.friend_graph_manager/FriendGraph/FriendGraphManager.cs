/*
 * Keeps one shared manager that maps account IDs to open friend-graph sessions and to business
 * sessions, and hands out the web socket and HTTP request managers that those sessions and the
 * public API use. CreateSession files a new session in its map, opens it against the singleton
 * instance and opens its web socket connection; DestorySession undoes those steps in reverse.
 * Listener objects are stored in a type-keyed table of lists, and InvorkDelegate walks the list
 * for one interface type to deliver events and SDK errors. The public API wraps the HTTP
 * user-creation calls, either as awaitable UniTasks or as fire-and-forget calls that report
 * through callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cysharp.Threading.Tasks;
using FriendGraph.Model;

namespace FriendGraph
{
    public class FriendGraphManager : Singleton<FriendGraphManager>
    {
        private static ILogger _logger = Debug.unityLogger;
        private static string _tag = "FriendGraphManager";
        
        /// <summary>
        /// Serialized so Unity fills it from the inspector or scene data; nothing in this class
        /// assigns it.
        /// </summary>
        [SerializeField]
        private Configs _configs;
        /// <summary>
        /// One entry per account ID; an entry stays here, open or closed, until DestorySession
        /// removes it.
        /// </summary>
        private Dictionary<string, FriendGraphSession> _sessionsMap = new Dictionary<string, FriendGraphSession>();
        
        
        #region web socket connection
        /// <summary>
        /// One manager shared by all sessions; connections are opened and closed per session by
        /// CreateSession and DestorySession.
        /// </summary>
        private WebSocketManager _webSocketConnections = new WebSocketManager();
        internal WebSocketManager WebSocketManager => _webSocketConnections;
        #endregion
        
        
        #region http request
        private HttpRequestManager _httpRequests = new HttpRequestManager();
        internal HttpRequestManager ComminutyHttpRequestsManager => _httpRequests;
        private Business.BusinessHttpRequestsManagerImp _businessHttpRequests = new Business.BusinessHttpRequestsManagerImp();
        internal Business.BusinessHttpRequestsManagerImp BusinessHttpRequestsManager => _businessHttpRequests;
        #endregion
        
        
#region Properties
        public Configs Configs => _configs;
#endregion


#region Session
        /// <summary>
        /// Returns null instead of throwing for an unknown ID, after the error has gone to every
        /// ISDKErrorDelegate listener and to the Unity log.
        /// </summary>
        public FriendGraphSession GetSession(string accountID)
        {
            if (_sessionsMap.TryGetValue(accountID, out var session))
            {
                return session;
            }
            
            var exception = ErrorResponseException.InvaidAccountIDException(accountID);
            // On this path TryGetValue has left session as null, so listeners receive a null
            // session along with the exception.
            InvorkDelegate<ISDKErrorDelegate>(d => d?.OnSDKError(session, exception));
            _logger.LogException(exception);
            
            return null;
        }

        public FriendGraphSession CreateSession(string accountID, string braribexToken = null)
        {
            // The token is masked as "***" whenever it has content; only a null or empty token is
            // written out as it is.
            _logger.Log(_tag, $"CreateSession: accountID: {accountID}, braribexToken: {(string.IsNullOrEmpty(braribexToken) ? braribexToken : "***")}");
            

            // Calling again with the same ID returns the existing session while it is open, and
            // any new token is ignored.
            if (_sessionsMap.TryGetValue(accountID, out var session))
            {
                if (session.IsOpen)
                {
                    return session;
                }
                
                // A closed session is not replaced: it stays in the map, so every later
                // CreateSession for that ID returns null until DestorySession removes the entry.
                var exception = ErrorResponseException.SessionCloseException(accountID);
                InvorkDelegate<ISDKErrorDelegate>(d => d?.OnSDKError(session, exception));
                _logger.LogException(exception);
            
                return null;
            }
            
            
            // The session is added to the map before Open runs, and the web socket is opened only
            // after Open.
            var newSession = new FriendGraphSession(accountID, braribexToken);
            _sessionsMap.Add(accountID, newSession);
            newSession.Open(Singleton<FriendGraphManager>.Instance);
            
            // Open web socket connection
            WebSocketManager.OpenConnection(newSession);
            
            return newSession;
        }

        /// <summary>
        /// Steps run in order: close the session, close its web socket, then drop the map entry so
        /// the ID can be created afresh.
        /// </summary>
        public void DestorySession(string accountID)
        {
            _logger.Log(_tag, $"DestorySession: accountID: {accountID}");
            
            
            var session = GetSession(accountID);
            
            if (session != null)
            {
                session.Close();
                
                // Close web socket connection
                WebSocketManager.CloseConnection(session);
                
                _sessionsMap.Remove(accountID);
                return;
            }
            
            
            // Reached only for an unknown ID, and GetSession has already sent one error for it, so
            // listeners and the log see the invalid-ID error once from each method.
            var exception = ErrorResponseException.InvaidAccountIDException(accountID);
            InvorkDelegate<ISDKErrorDelegate>(d => d?.OnSDKError(session, exception));
            _logger.LogException(exception);
        }
#endregion


#region Business Session

        
        private Dictionary<string, Business.BusinessFriendGraphSession> _businessSessionsMap = new Dictionary<string, Business.BusinessFriendGraphSession>();

        /// <summary>
        /// Pure lookup with no error reporting, used by CreateBusinessSession so that a missing ID
        /// does not trigger GetBusinessSession's error path.
        /// </summary>
        public bool HasBusinessFriendGraphSession(string accountID)
        {
            if (_businessSessionsMap == null) return false;
            return _businessSessionsMap.ContainsKey(accountID);
        }

        public Business.BusinessFriendGraphSession GetBusinessSession(string accountID)
        {
            if (_businessSessionsMap.TryGetValue(accountID, out var session))
            {
                return session;
            }
            
            var exception = ErrorResponseException.InvaidAccountIDException(accountID);
            InvorkDelegate<Business.ISDKErrorDelegate>(d => d?.OnSDKError(session, exception));
            _logger.LogException(exception);
            
            return null;
        }

        public Business.BusinessFriendGraphSession CreateBusinessSession(string accountID, string braribexToken = null)
        {
            _logger.Log(_tag, $"CreateBusinessSession: accountID: {accountID}");

            // Because the key is known to exist, GetBusinessSession here always finds it and
            // raises no error.
            if (HasBusinessFriendGraphSession(accountID))
            {
                var session = GetBusinessSession(accountID);
                if (session.IsOpen)
                {
                    return session;
                }
                
                var exception = ErrorResponseException.SessionCloseException(accountID);
                InvorkDelegate<Business.ISDKErrorDelegate>(d => d?.OnSDKError(session, exception));
                _logger.LogException(exception);
                
                return null;
            }
            
            // Unlike CreateSession, no web socket connection is opened for a business session.
            var newSession = new Business.BusinessFriendGraphSession(accountID, braribexToken);
            _businessSessionsMap.Add(accountID, newSession);
            newSession.Open(Singleton<FriendGraphManager>.Instance);
            
            return newSession;
        }

        /// <summary>
        /// Same lifecycle as DestorySession, minus the web socket step; errors go to the
        /// Business.ISDKErrorDelegate list, which is separate from the other SDK error list.
        /// </summary>
        public void DestoryBusinessSession(string accountID)
        {
            _logger.Log(_tag, $"DestorySession: accountID: {accountID}");
            
            
            var session = GetBusinessSession(accountID);
            
            if (session != null)
            {
                session.Close();
                
                // Close web socket connection
                // No web socket to close: CreateBusinessSession opens none. WebSocketManager.CloseConnection(session);
                
                _businessSessionsMap.Remove(accountID);
                return;
            }
            
            
            var exception = ErrorResponseException.InvaidAccountIDException(accountID);
            InvorkDelegate<Business.ISDKErrorDelegate>(d => d?.OnSDKError(session, exception));
            _logger.LogException(exception);
        }
#endregion


#region Delegates
        
        /// <summary>
        /// Each entry is a List&lt;T&gt; keyed by T, so a listener is reached only through the
        /// exact interface type it was registered under.
        /// </summary>
        private GenericListsTable _delegatesTable = new GenericListsTable();
        private GenericListsTable DelegatesTable => _delegatesTable;
        
        /// <summary>
        /// T is inferred from the argument's static type, so the Regist* wrappers file each
        /// listener under their interface; an object implementing several interfaces must be
        /// registered through each one to receive each kind of event.
        /// </summary>
        public void RegistDelegate<T>(T @delegate) where T : IDelegateListener
        {
            if (!_delegatesTable.ContainsKey<T>())
            {
                // A fresh list is empty, so this check always passes and the first listener for a
                // type is always added.
                var list = new List<T>();
                if (!list.Contains(@delegate))
                {
                    list.Add(@delegate);
                }

                _delegatesTable.AddEntry(list);
            }
            else
            {
                var list = _delegatesTable.GetEntry<T>();
                // Registering the same listener twice leaves one entry, so it is invoked once per
                // event.
                if (!list.Contains(@delegate))
                {
                    list.Add(@delegate);
                }
            }
        }

        /// <summary>
        /// An unknown type or unregistered listener is ignored; the list for the type is kept even
        /// when it becomes empty.
        /// </summary>
        public void UnregistDelegate<T>(T @delegate) where T : IDelegateListener
        {
            if (!_delegatesTable.ContainsKey<T>())
            {
                return;
            }
            
            var list = _delegatesTable.GetEntry<T>();
            if (list.Contains(@delegate))
            {
                list.Remove(@delegate);
            }
        }

        public IEnumerable<T> GetDelegates<T>()
        {
            return DelegatesTable.GetEntry<T>();
        }
        
        public void RegistUserOnlineStatusUpdateDelegate(IUserOnlineStatusUpdateDelegate @delegate)
        {
            RegistDelegate(@delegate);
        }
        
        public void UnregistUserOnlineStatusUpdateDelegate(IUserOnlineStatusUpdateDelegate @delegate)
        {
            UnregistDelegate(@delegate);
        }
        
        /// <summary>
        /// Reads the table through the singleton instance, then runs the action once per listener
        /// in registration order; the ?. inside the actions tolerates null entries.
        /// </summary>
        internal void InvorkDelegate<T>(Action<T> action)
        { 
            foreach (var @delegate in Singleton<FriendGraphManager>.Instance.DelegatesTable.GetEntry<T>())
            {
                action?.Invoke(@delegate);
            }
        }
        

        public void RegistFriendListChangedDelegate(IFriendListDelegate @delegate)
        {
            RegistDelegate(@delegate);
        }

        public void UnregistFriendListChangedDelegate(IFriendListDelegate @delegate)
        {
            UnregistDelegate(@delegate);
        }

        /// <summary>
        /// Removes every list of every type, including the SDK error listeners.
        /// </summary>
        public void UnregistAllDelegate()
        {
            _delegatesTable.Clear();
        }

        public void RegistFriendRequestsChangedDelegate(IFriendRequestsDelegate @delegate)
        {
            RegistDelegate(@delegate);
        }
        
        public void UnregistFriendRequestsChangedDelegate(IFriendRequestsDelegate @delegate)
        {
            UnregistDelegate(@delegate);
        }

        public void RegistSDKErrorDelegate(ISDKErrorDelegate @delegate)
        {
            RegistDelegate(@delegate);
        }
        
        public void UnregistSDKErrorDelegate(ISDKErrorDelegate @delegate)
        {
            UnregistDelegate(@delegate);
        }

        public void RegistNotesChangedDelegate(INotesChangedDelegate @delegate)
        {
            RegistDelegate(@delegate);
        }
        
        public void UnregistNotesChangedDelegate(INotesChangedDelegate @delegate)
        {
            UnregistDelegate(@delegate);
        }


        public void RegistChatListUpdateDelegate(IChatListUpdateDelegate @delegate)
        {
            RegistDelegate(@delegate);
        }
        
        public void UnregistChatListUpdateDelegate(IChatListUpdateDelegate @delegate)
        {
            UnregistDelegate(@delegate);
        }
        
#endregion


#region Public API

        /// <summary>
        /// [DEPRECATED] Creates a new user in BRARIBEX.
        /// </summary>
        /// <returns>IUser</returns>
        public async UniTask<IUser> CreateBRARIBEX_User(string accountID, string name, string preferredUsername, string summary, bool? searchable = null, bool? showOnlineLocation = null, bool? showOnlineStatus = null)
        {
            // Awaitable form: any exception from the request, including ErrorResponseException,
            // reaches the caller through the returned UniTask.
            var userStatus = await ComminutyHttpRequestsManager.CreateUser(accountID, name, preferredUsername, summary, searchable, showOnlineLocation, showOnlineStatus);
            return userStatus;
        }

        /// <summary>
        /// Creates a new user in BRARIBEX.
        /// </summary>
        /// <returns>IUser</returns>
        public async UniTask<IUser> CreateUser(string email, string name, string password, string preferredUsername, string summary, bool? searchable = null, bool? showOnlineLocation = null, bool? showOnlineStatus = null)
        {
            var userStatus = await ComminutyHttpRequestsManager.CreateUser(email, name, password, preferredUsername, summary, searchable, showOnlineLocation, showOnlineStatus);
            return userStatus;
        }

        /// <summary>
        /// [DEPRECATED] Creates a new user in BRARIBEX.
        /// </summary>
        public void CreateBRARIBEX_User(string accountID, string name, string preferredUsername, string summary, long requestTime, CompletedCallback<IUser> onCompleted, FailedCallback onFailed, bool? searchable = null, bool? showOnlineLocation = null, bool? showOnlineStatus = null)
        {
            _logger.Log(_tag, "CreateUser");
            
            // Local async void method: the outer call returns at once, before the request
            // finishes, and the result arrives only through the callbacks.
            async void StartAsyncTask()
            {
                try
                {
                    var userStatus = await ComminutyHttpRequestsManager.CreateUser(accountID, name, preferredUsername, summary, searchable, showOnlineLocation, showOnlineStatus);
                    // Resumes on the next player-loop update before the completion callback runs.
                    await UniTask.Yield();
                    // The first callback argument is always null here, and requestTime is passed
                    // back unchanged so the caller can match the reply to its request.
                    onCompleted?.Invoke(null, requestTime, userStatus);
                    _logger.Log(_tag, "CreateUser::onCompleted");
                }
                catch (ErrorResponseException exception)
                {
                    // Only ErrorResponseException is turned into onFailed; other exception types
                    // are not caught here and leave through the async void method.
                    onFailed?.Invoke(null, requestTime, exception.ErrorResponse);
                    _logger.Log(_tag, "StartAsyncTask::onFailed");
                }
            }
            StartAsyncTask();
        }

        /// <summary>
        /// Creates a new user in BRARIBEX.
        /// </summary>
        public void CreateUser(string email, string name, string password, string preferredUsername, string summary, long requestTime, CompletedCallback<IUser> onCompleted, FailedCallback onFailed, bool? searchable = null, bool? showOnlineLocation = null, bool? showOnlineStatus = null)
        {
            _logger.Log(_tag, "CreateUser");
            
            async void StartAsyncTask()
            {
                try
                {
                    var userStatus = await ComminutyHttpRequestsManager.CreateUser(email, name, password, preferredUsername, summary, searchable, showOnlineLocation, showOnlineStatus);
                    // As in the deprecated overload, the callback runs after a one-frame yield.
                    await UniTask.Yield();
                    onCompleted?.Invoke(null, requestTime, userStatus);
                    _logger.Log(_tag, "CreateUser::onCompleted");
                }
                catch (ErrorResponseException exception)
                {
                    onFailed?.Invoke(null, requestTime, exception.ErrorResponse);
                    _logger.Log(_tag, "StartAsyncTask::onFailed");
                }
            }
            StartAsyncTask();
        }

        /// <summary>
        /// [DEPRECATED] Creates a new business user in BRARIBEX.
        /// </summary>
        public void CreateBusinessBRARIBEX_User(string accountID, string token, string name, string preferredUsername, string summary, long requestTime, Business.CompletedCallback<Business.IBusinessUserStatus> onCompleted, Business.FailedCallback onFailed, bool searchable = false, bool showOnlineLocation = true, bool showOnlineStatus = true, bool listFriend = true, bool uploadAccept = false, bool messageNotification = true)
        {
            _logger.Log(_tag, "CreateBusinessUser");
            
            async void StartAsyncTask()
            {
                try
                {
                    // Account ID and token are paired into the certification the business request
                    // manager takes in place of a session.
                    var sessionCertification = new SessionCertification(accountID, token);
                    // With no arguments given, the defaults send searchable and uploadAccept as
                    // false and the other four flags as true.
                    var userStatus = await BusinessHttpRequestsManager.CreateUser(sessionCertification , name, preferredUsername, summary, searchable, showOnlineLocation, showOnlineStatus, listFriend, uploadAccept, messageNotification);

                    await UniTask.Yield();
                    onCompleted?.Invoke(null, requestTime, userStatus);
                    _logger.Log(_tag, "CreateUser::onCompleted");
                }
                catch (ErrorResponseException exception)
                {
                    onFailed?.Invoke(null, requestTime, exception.ErrorResponse);
                    _logger.Log(_tag, "StartAsyncTask::CreateBusinessUser");
                }
            }
            // Starts the request and returns immediately; the completion callback receives a
            // Business.IBusinessUserStatus.
            StartAsyncTask();
        }
        #endregion
    }
}
