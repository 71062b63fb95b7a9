/*
 * Holds one SDK error together with the account or session it belongs to, so it can be reported
 * later. Notify resolves the session, using the one given at construction or else asking
 * FriendGraphManager by account id. It then has the nested agent pass the session and exception to
 * the ISDKErrorDelegate listeners through the manager's InvorkDelegate.
 */
using System;

namespace FriendGraph.Error
{
    /// <summary>
    /// An SDK error raised off the main thread, queued to reach the ISDKErrorDelegate listeners on it.
    /// </summary>
    internal class ErrorNotificationQueue
    {
        /// <summary>Hands an exception to the registered listeners of type T.</summary>
        internal class ExceptionListenerAgent<T> where T : IDelegateListener
        {
            private readonly Action<T> _notify;

            public ExceptionListenerAgent(Action<T> notify)
            {
                _notify = notify;
            }

            public void Notify()
            {
                Singleton<FriendGraphManager>.Instance.InvorkDelegate(_notify);
            }
        }

        private readonly string _accountID;
        private readonly FriendGraphSession _session;
        private readonly ErrorResponseException _exception;

        public ErrorNotificationQueue(string accountID, ErrorResponseException exception)
        {
            _accountID = accountID;
            _exception = exception;
        }

        /// <summary>
        /// The session must not be null, since its AccountID is read here.
        /// </summary>
        public ErrorNotificationQueue(FriendGraphSession session, ErrorResponseException exception)
        {
            _session = session;
            _accountID = session.AccountID;
            _exception = exception;
        }

        public void Notify()
        {
            // With the account-id constructor, _session is null, so the session is looked up only
            // when Notify runs.
            FriendGraphSession session = _session ?? Singleton<FriendGraphManager>.Instance.GetSession(_accountID);
            // The null-conditional call skips null entries among the listeners.
            new ExceptionListenerAgent<ISDKErrorDelegate>(d => d?.OnSDKError(session, _exception)).Notify();
        }
    }
}
