// Stand-in for the FriendGraph notification socket: each account's open sockets, and pushes of { req, res, data } to them.
using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace Backend.FriendGraph
{
    public class FriendGraphHub
    {
        public const int Echo = 0;
        public const int Notification = 1;
        public const int UserNotification = 2;
        public const int FriendGroupNotification = 6;

        private readonly Dictionary<string, List<(WebSocket Socket, SemaphoreSlim Gate)>> _sockets = new Dictionary<string, List<(WebSocket, SemaphoreSlim)>>();

        /// <summary>Keeps the account's socket until it closes or the server stops, answering each message with an echo.</summary>
        public async Task Serve(string accountId, WebSocket socket, CancellationToken stopping)
        {
            (WebSocket, SemaphoreSlim) entry = (socket, new SemaphoreSlim(1));
            lock (_sockets)
            {
                if (!_sockets.TryGetValue(accountId, out var list))
                {
                    _sockets[accountId] = list = new List<(WebSocket, SemaphoreSlim)>();
                }
                list.Add(entry);
            }
            byte[] buffer = new byte[16 * 1024];
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult result = await socket.ReceiveAsync(buffer, stopping);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                        break;
                    }
                    JsonNode request = JsonNode.Parse(Encoding.UTF8.GetString(buffer, 0, result.Count));
                    await Send(entry, Message(Echo, (int?)request?["req"]?["code"] ?? 0, request?["data"]?.DeepClone()));
                }
            }
            catch (Exception error) when (error is WebSocketException || error is OperationCanceledException)
            {
            }
            finally
            {
                lock (_sockets)
                {
                    _sockets[accountId].Remove(entry);
                }
            }
        }

        private static JsonObject Message(int kind, int code, JsonNode data)
        {
            return new JsonObject
            {
                ["req"] = new JsonObject { ["id"] = Guid.NewGuid().ToString(), ["kind"] = kind, ["code"] = code },
                ["res"] = new JsonObject { ["ok"] = true, ["time"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), ["msg"] = "" },
                ["data"] = data
            };
        }

        private static async Task Send((WebSocket Socket, SemaphoreSlim Gate) entry, JsonObject message)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(message.ToJsonString());
            await entry.Gate.WaitAsync();
            try
            {
                if (entry.Socket.State == WebSocketState.Open)
                {
                    await entry.Socket.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None);
                }
            }
            catch (WebSocketException)
            {
            }
            finally
            {
                entry.Gate.Release();
            }
        }

        /// <summary>Closes every socket as a server going away does (on shutdown), so that clients reconnect.</summary>
        public void CloseAll()
        {
            List<(WebSocket Socket, SemaphoreSlim Gate)> all = new List<(WebSocket, SemaphoreSlim)>();
            lock (_sockets)
            {
                foreach (var list in _sockets.Values)
                {
                    all.AddRange(list);
                }
            }
            foreach ((WebSocket socket, SemaphoreSlim _) in all)
            {
                try
                {
                    socket.CloseOutputAsync(WebSocketCloseStatus.EndpointUnavailable, "server stopping", CancellationToken.None).Wait(1000);
                }
                catch (Exception)
                {
                    socket.Abort();
                }
            }
        }

        /// <summary>Pushes a notification of the kind and code to every open socket of the account.</summary>
        public void Notify(string accountId, int kind, int code, JsonObject data)
        {
            List<(WebSocket, SemaphoreSlim)> targets;
            lock (_sockets)
            {
                targets = _sockets.TryGetValue(accountId, out var list) ? new List<(WebSocket, SemaphoreSlim)>(list) : new List<(WebSocket, SemaphoreSlim)>();
            }
            foreach ((WebSocket, SemaphoreSlim) entry in targets)
            {
                _ = Send(entry, Message(kind, code, data.DeepClone()));
            }
        }
    }
}
