using System;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace FriendGraph
{
    /// <summary>
    /// A user's session: its credentials, open state, the HTTP manager its calls go through, and the task runner that
    /// turns their failures into the session's FailedCallback.
    /// </summary>
    public abstract class FriendGraphSessionBase<TFail, THttp> : SessionCertification
        where TFail : Delegate
        where THttp : AbstractHttpRequestManager
    {
        protected static ILogger _logger = Debug.unityLogger;
        protected static string _tag = "FriendGraphSession";

        private FriendGraphManager _manager;

        protected FriendGraphSessionBase(string accountID, string braribexToken) : base(accountID, braribexToken)
        {
        }

        public bool IsOpen { get; private set; }

        protected THttp HttpRequestManager
        {
            get
            {
                if (_manager.ComminutyHttpRequestsManager is THttp community)
                {
                    return community;
                }
                return _manager.BusinessHttpRequestsManager as THttp;
            }
        }

        internal void Open(FriendGraphManager manager)
        {
            _manager = manager;
            IsOpen = true;
        }

        internal void Close()
        {
            IsOpen = false;
        }

        protected abstract void OnAsyncTaskFail(long requestTime, ErrorResponse errorResponse, TFail failDelegate);

        /// <summary>
        /// Runs a call's task; a closed session or an ErrorResponseException ends in the call's failed callback.
        /// </summary>
        protected void StartAsyncTask(Func<UniTask> task, long requestTime, TFail onFailed)
        {
            async UniTask Run()
            {
                try
                {
                    if (!IsOpen)
                    {
                        throw ErrorResponseException.SessionCloseException(AccountID);
                    }
                    await task();
                }
                catch (ErrorResponseException exception)
                {
                    _logger.Log(_tag, $"StartAsyncTask: {exception.ErrorResponse}");
                    OnAsyncTaskFail(requestTime, exception.ErrorResponse, onFailed);
                }
            }
            Run().Forget();
        }
    }
}
