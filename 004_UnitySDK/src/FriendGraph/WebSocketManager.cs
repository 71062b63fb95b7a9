/*
 * Opens one web socket per session, stored in _webSockets under the account id, and routes its
 * events. Messages are parsed as JSON and passed to _messageHandler as kind, code and a compact
 * data string. On close, the code reconnects, stops the keep-alive, or reports an error through
 * QueueForMainThread. Error reports go through the queue rather than being thrown, so they reach
 * listeners on the main thread.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using WebSocketSharp;

namespace FriendGraph
{
    /// <summary>
    /// Opening a session's web socket and routing what comes over it (the rest of WebSocketManager is in the package).
    /// </summary>
    public partial class WebSocketManager
    {
        /// <summary>
        /// Opens the session's socket on the sync host, keeps it alive with pings and hands its messages to the
        /// notification tasks.
        /// </summary>
        public void OpenConnection(FriendGraphSession session)
        {
            string host = Singleton<FriendGraphManager>.Instance.ComminutyHttpRequestsManager.HostNameSync;
            string url = host.Replace("http://", "ws://").Replace("https://", "wss://")
                + "/api/community/v1/ws?accountId=" + Uri.EscapeDataString(session.AccountID ?? "")
                + "&authKey=" + Uri.EscapeDataString(session.BRARIBEXToken ?? "");
            _logger.Log(_tag, $"OpenConnection: AccountID: {session.AccountID}");

            // Makes sure the queue component exists before any socket callback, which runs off the
            // main thread, calls GetInstance.
            QueueForMainThread.GetInstance();
            WebSocketState state = new WebSocketState { WebSocket = new WebSocket(url) };
            // Replaces any earlier socket for the same account. OnCloseEvent compares against this
            // entry, so an older socket's close is treated as stale.
            _webSockets[session.AccountID] = state;
            state.WebSocket.OnOpen += (sender, e) => state.IsConnected = true;
            state.WebSocket.OnMessage += (sender, e) => OnMessageEvent(session, e);
            state.WebSocket.OnClose += (sender, e) => OnCloseEvent(session, state, e);
            state.WebSocket.OnError += (sender, e) => _logger.LogError(_tag, $"{nameof(OpenConnection)}: AccountID: {session.AccountID}: {e.Message}");
            // Connect in WebSocketSharp blocks until the handshake succeeds or fails, and OnOpen
            // sets IsConnected, so the check below sees the outcome.
            state.WebSocket.Connect();
            if (!state.IsConnected)
            {
                ErrorResponseException exception = ErrorResponseException.SDKException(SDKErrorCodes.WebSocketOpenFail, $"Web socket of account {session.AccountID} failed to open");
                QueueForMainThread.GetInstance().AddLast(new Error.ErrorNotificationQueue(session, exception));
                return;
            }
            StartKeepAlive(session.AccountID);
            // A background thread does not keep the process running. The flag may be set after the
            // thread has started.
            state.KeepAliveThread.IsBackground = true;
        }

        /// <summary>A message { req: { kind, code }, data } goes to the tasks of its kind with its data.</summary>
        internal void OnMessageEvent(FriendGraphSession session, MessageEventArgs args)
        {
            HandleSDKException<MessageEventArgs>((accountID, e) =>
            {
                JObject message;
                try
                {
                    message = JObject.Parse(e.Data);
                }
                catch (Newtonsoft.Json.JsonException)
                {
                    // Non-JSON text becomes a response error carrying the raw message.
                    throw ErrorResponseException.WebSocketResponseErrorException(accountID, e.Data);
                }
                // A missing req, kind or code becomes -1, so {"data":{}} reaches the handler as
                // kind -1, code -1. Missing data is sent as "{}".
                int kind = message["req"]?["kind"]?.Value<int>() ?? -1;
                int code = message["req"]?["code"]?.Value<int>() ?? -1;
                _messageHandler.HandleMessage(session, kind, code, message["data"]?.ToString(Newtonsoft.Json.Formatting.None) ?? "{}");
            }, session.AccountID, args);
        }

        /// <summary>A close we did not ask for reconnects (up to MAX_RECONNECT times); a normal close stops the pings.</summary>
        internal void OnCloseEvent(FriendGraphSession session, WebSocketState state, CloseEventArgs args)
        {
            state.IsConnected = false;
            _logger.Log(_tag, $"{nameof(OnCloseEvent)}: AccountID: {session.AccountID}, code: {args.Code}");
            // A null KeepAliveThread marks a socket whose keep-alive never started, such as one
            // whose Connect failed above. Its close needs no further handling.
            if (state.KeepAliveThread == null)
            {
                return;
            }
            // False when a newer socket has replaced this one for the account.
            bool current = _webSockets.TryGetValue(session.AccountID, out WebSocketState held) && held == state;
            // Example: an abnormal close (1006) of the current socket, with the session still open
            // and ReconnectCount below MAX_RECONNECT, reconnects, and the keep-alive keeps
            // running.
            if (current && session.IsOpen && args.Code != (ushort)CloseStatusCode.Normal && state.ReconnectCount < WebSocketState.MAX_RECONNECT)
            {
                HandleReconnect(args, session);
                return;
            }
            state.KeepAliveCancellation?.Cancel();
            state.KeepAliveCancellation = null;
            // Only an abnormal close of the current socket of an open session whose retries are
            // used up goes past this point to the error report. Stale sockets, closed sessions and
            // normal closes end silently.
            if (!current || !session.IsOpen || args.Code == (ushort)CloseStatusCode.Normal)
            {
                return;
            }
            QueueForMainThread.GetInstance().AddLast(new Error.ErrorNotificationQueue(session, ErrorResponseException.WebSocketNoNetworkMaxTryException(session.AccountID)));
        }
    }
}
