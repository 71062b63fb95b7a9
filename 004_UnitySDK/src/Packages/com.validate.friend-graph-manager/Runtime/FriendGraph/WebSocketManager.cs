/*
 * Sends incoming websocket messages to notification handlers by message kind, and manages one
 * websocket per account id. WebSockeMessageHandler checks the integer kind against WSResKind and
 * hands the raw JSON to the task group registered for it. WebSocketManager keeps a WebSocketState
 * per account in _webSockets and uses it to run a ping thread, to reconnect after a close, to send
 * JSON messages and to close the link. Each helper that looks up an account throws
 * WebSocketNotFoundException, or KeyNotFoundException in HandleReconnect, when no entry exists for
 * it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Diagnostics;
using FriendGraph.Model;
using UnityEngine.Scripting;
using UnityEngine;
using Debug = UnityEngine.Debug;
using JsonUtility = UnityEngine.JsonUtility;


using WebSocketSharp;
using WebSocket = WebSocketSharp.WebSocket;


namespace FriendGraph
{
    internal sealed class WebSockeMessageHandler
    {
        private static ILogger _logger = Debug.unityLogger;
        private static String _tag = nameof(WebSockeMessageHandler);

        /// <summary>
        /// Three kinds are registered. A kind defined in WSResKind but missing here passes
        /// validation in HandleMessage and is then silently ignored.
        /// </summary>
        private Dictionary<WSResKind, INotificationTasksBase> _notificationTasksGroup =
            new Dictionary<WSResKind, INotificationTasksBase>();

        public WebSockeMessageHandler()
        {
            _notificationTasksGroup.Add(WSResKind.Notification, new NotificationTasks());
            _notificationTasksGroup.Add(WSResKind.UserNotification, new UserNotificationTasks());
            _notificationTasksGroup.Add(WSResKind.FriendGroupNotification, new FriendGroupNotification());
        }

        internal static DelegateWrapper _delegateWrapper = new DelegateWrapper();

        public void HandleMessage(FriendGraphSession session, int kind, int code, String resJsonStr)
        {
            // IsDefined checks the raw integer against the declared enum values. An integer with
            // no matching member is logged and thrown as a websocket response error that carries
            // the JSON.
            if (!Enum.IsDefined(typeof(WSResKind), kind))
            {
                _logger.LogError(_tag, $"{nameof(WebSocketManager)}::{nameof(WebSocketManager.OnMessageEvent)}: Can not resolve response kind: " + kind);
                throw ErrorResponseException.WebSocketResponseErrorException(session.AccountID, resJsonStr);
            }

            WSResKind resKind = (WSResKind)kind;
            INotificationTasksBase tasks;
            if( _notificationTasksGroup.TryGetValue( resKind, out tasks ) ) {
                tasks.DoTask( session, code, resJsonStr );
            } 
        }
    }

    public partial class WebSocketManager
    {
        private Dictionary<String, WebSocketState> _webSockets = new Dictionary<String, WebSocketState>();
        private WebSockeMessageHandler _messageHandler = new WebSockeMessageHandler();
        private static ILogger _logger = Debug.unityLogger;
        private static String _tag = nameof(WebSocketManager);

        public class WebSocketState
        {
            public static readonly int MAX_RECONNECT = 10;
            public WebSocket WebSocket { get; set; }
            public Boolean IsConnected { get; set; }
            public CancellationTokenSource KeepAliveCancellation { get; set; }
            public Thread KeepAliveThread { get; set; }
            public Int32 ReconnectCount { get; set; }
        }

        /// <summary>
        /// Cancelling only signals the token. The ping loop notices at its next check, which can be
        /// up to about 20 s later because it is sleeping, and the thread reference is left in
        /// place.
        /// </summary>
        private void StopKeepAlive(String accountID)
        {
            if (!_webSockets.ContainsKey(accountID))
            {
                throw ErrorResponseException.WebSocketNotFoundException(accountID);
            }

            WebSocketState state = _webSockets[accountID];
            if (state.KeepAliveCancellation != null)
            {
                state.KeepAliveCancellation.Cancel();
                state.KeepAliveCancellation = null;
            }
        }

        private void StartKeepAlive(String accountID)
        {
            if (!_webSockets.ContainsKey(accountID))
            {
                throw ErrorResponseException.WebSocketNotFoundException(accountID);
            }

            WebSocketState wsState = _webSockets[accountID];
            // The old loop is only signalled, not waited for, so it keeps running until its
            // current sleep ends.
            if (wsState.KeepAliveCancellation != null)
            {
                wsState.KeepAliveCancellation.Cancel();
                _logger.LogError(_tag, $"Keep alive thread has already running in websocket with AccountID: {accountID}, kill it and recreate.");
            }

            wsState.KeepAliveCancellation = new CancellationTokenSource();
            // The token is captured now. Later replacing or nulling KeepAliveCancellation does not
            // reach this loop; only cancelling this source stops it.
            CancellationToken token = wsState.KeepAliveCancellation.Token;
            wsState.KeepAliveThread = new Thread( ()=>{
                    Stopwatch watch = new Stopwatch();
                    
                    while(!token.IsCancellationRequested)
                    {
                        int rest;
                        
                        watch.Start();
                        // Reads wsState.WebSocket on every pass, so a socket swapped into the
                        // state is picked up, and the Ping result is ignored.
                        wsState.WebSocket.Ping();
                        watch.Stop();
                        
                        rest = (int)watch.ElapsedMilliseconds;
                        
                        _logger.Log(_tag, "KeepAlivePing: Ping elapsed: " + rest);
                        
                        // Without the reset, Start would keep adding to the previous elapsed time.
                        watch.Reset();
                        
                        // Subtracts the ping time from 20 s so pings start about every 20 s. A
                        // ping of 150 ms gives a sleep of 19850 ms, and a ping longer than 20 s
                        // gives 0.
                        Thread.Sleep( Math.Max(0, (20 * 1000) - rest) );
                    }
                } );
            wsState.KeepAliveThread.Start();
        }

        /// <summary>
        /// Only ErrorResponseException is caught and queued through QueueForMainThread with the
        /// account id; any other exception propagates to the caller.
        /// </summary>
        private static void HandleSDKException<T>(Action<String, T> task, String accountID, T arvg)
        {
            try
            {
                task(accountID, arvg);
            }
            catch (ErrorResponseException e)
            {
                FriendGraph.Error.ErrorNotificationQueue notification = new FriendGraph.Error.ErrorNotificationQueue(accountID, e);
                QueueForMainThread.GetInstance().AddLast(notification);
            }
        }

        private void HandleReconnect(CloseEventArgs args, FriendGraphSession session)
        {
            _logger.Log(_tag, $"{nameof(WebSocketManager)}::{nameof(WebSocketManager.OnCloseEvent)}: AccountID: " + session.AccountID + "start reconnect...");
            WebSocketState wss = _webSockets[session.AccountID];
            // Both handlers are declared as null first so that each lambda can unsubscribe the
            // other and itself.
            EventHandler callback = null;
            EventHandler<CloseEventArgs> failCallback = null;

            // On a successful open, both handlers are removed and the reconnect count goes back to
            // 0.
            callback = (sender, e) =>
            {
                _logger.Log(_tag, $"{nameof(WebSocketManager)}::{nameof(HandleReconnect)}: {nameof(session.AccountID)}: {session.AccountID} reconnected");
                wss.WebSocket.OnOpen -= callback;
                wss.WebSocket.OnClose -= failCallback;
                wss.ReconnectCount = 0;
            };

            // On a failed attempt, both handlers are removed and the count stays raised.
            failCallback = (sender, e) =>
            {
                wss.WebSocket.OnOpen -= callback;
                wss.WebSocket.OnClose -= failCallback;
            };
          
            wss.WebSocket.OnOpen += callback;
            wss.WebSocket.OnClose += failCallback;
            
            // Connect runs on the thread pool, so this method returns before the attempt finishes.
            System.Threading.Tasks.Task.Run(wss.WebSocket.Connect);
            wss.ReconnectCount += 1;
        }

        public void CloseConnection(ISessionCertification session)
        {
            if (!_webSockets.ContainsKey(session.AccountID))
            {
                throw ErrorResponseException.WebSocketNotFoundException(session.AccountID);
            }

            // Closes with the Normal status and then drops the entry. If Close throws, the entry
            // remains.
            _webSockets[session.AccountID].WebSocket.Close(CloseStatusCode.Normal);
            _webSockets.Remove(session.AccountID);
        }

        public void Send<T>(ISessionCertification session, WebSocketMsgReq<T> msg) where T : class
        {
            if (!_webSockets.ContainsKey(session.AccountID))
            {
                throw ErrorResponseException.WebSocketNotFoundException(session.AccountID);
            }

            WebSocketState wsState = _webSockets[session.AccountID];
            // Pretty-printed JSON from JsonUtility, built before the connection check.
            String data = JsonUtility.ToJson(msg, true);
            // Relies on the IsConnected flag in the state, not on the socket's own state; while
            // the flag is false, sending throws an invalid-status error.
            if (wsState.IsConnected)
            {
                wsState.WebSocket.Send(data);
                _logger.Log(_tag, $"Sended");
            }
            else
            {
                throw ErrorResponseException.WebSocketInvaidStatusException(session.AccountID);
            }
        }
    }
}
