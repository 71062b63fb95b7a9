// Stand-in for the FriendGraph servers' HTTP side: request plumbing (auth headers, JSON body, errors) and the notification socket.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend.FriendGraph
{
    /// <summary>What a route is handed: the authenticated account, the JSON body and the query.</summary>
    public class FgRequest
    {
        public string Account;
        public JsonObject Body;
        public IQueryCollection Query;

        public string Str(string name)
        {
            return Body?[name] is JsonValue value ? value.ToString() : Query?[name].FirstOrDefault();
        }

        public bool? Bool(string name)
        {
            return Body?[name] is JsonValue value ? value.GetValue<bool>() : (bool?)null;
        }

        public int Int(string name, int fallback)
        {
            string text = Str(name);
            return int.TryParse(text, out int value) ? value : fallback;
        }

        public string[] Strs(string name)
        {
            return Body?[name]?.AsArray().Select(node => (string)node).ToArray() ?? new string[0];
        }
    }

    public enum FgAuth
    {
        /// <summary>Auth headers of a stored account whose user exists.</summary>
        User,
        /// <summary>Auth headers of a stored account (the user may not exist yet).</summary>
        Account,
        /// <summary>A stored account id; the key is checked when sent.</summary>
        AccountId,
        /// <summary>No account (sign-up).</summary>
        None
    }

    public partial class FriendGraphApi
    {
        public const string Business = "/api/community-business/v1";
        public const string Community = "/api/community/v1";

        private readonly FriendGraphStore Store;
        private readonly FriendGraphHub Hub;
        private readonly WebApplication App;

        public FriendGraphApi(WebApplication app, FriendGraphStore store, FriendGraphHub hub)
        {
            App = app;
            Store = store;
            Hub = hub;
        }

        public void Map()
        {
            App.Map(Community + "/ws", ServeSocket);
            App.Lifetime.ApplicationStopping.Register(Hub.CloseAll);
            App.Lifetime.ApplicationStarted.Register(() => Store.FilesUrl = BackendServer.BaseUrl(App) + "/files/");
            MapBusiness();
            MapChats(Business);
            MapChats(Community);
            MapCommunity();
        }

        /// <summary>The notification socket of the account in the query (accountId, authKey).</summary>
        private async Task ServeSocket(HttpContext context)
        {
            if (!context.WebSockets.IsWebSocketRequest || App.Lifetime.ApplicationStopping.IsCancellationRequested)
            {
                context.Response.StatusCode = 400;
                return;
            }
            string account;
            try
            {
                lock (Store.Lock)
                {
                    account = Store.Authenticate(context.Request.Query["accountId"], context.Request.Query["authKey"]);
                }
            }
            catch (FgError error)
            {
                context.Response.StatusCode = error.Status;
                return;
            }
            await Hub.Serve(account, await context.WebSockets.AcceptWebSocketAsync(), App.Lifetime.ApplicationStopping);
        }

        private void Route(string method, string path, Func<FgRequest, JsonNode> handler, FgAuth auth = FgAuth.User)
        {
            App.MapMethods(path, new[] { method }, async (HttpContext context) =>
            {
                string text = await new StreamReader(context.Request.Body).ReadToEndAsync();
                JsonNode result;
                try
                {
                    FgRequest request = new FgRequest { Body = string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text) as JsonObject, Query = context.Request.Query };
                    lock (Store.Lock)
                    {
                        if (auth != FgAuth.None)
                        {
                            string key = context.Request.Headers["AuthKey"];
                            request.Account = Store.Authenticate(context.Request.Headers["X-BRARIBEX-Account-Id"], key, auth != FgAuth.AccountId);
                        }
                        if (auth == FgAuth.User)
                        {
                            Store.User(request.Account);
                        }
                        result = handler(request) ?? new JsonObject();
                    }
                }
                catch (FgError error)
                {
                    context.Response.StatusCode = error.Status;
                    result = new JsonObject { ["code"] = error.Code, ["msg"] = error.Message };
                }
                catch (Exception error) when (error is System.Text.Json.JsonException || error is InvalidOperationException || error is FormatException)
                {
                    context.Response.StatusCode = 400;
                    result = new JsonObject { ["code"] = "40001", ["msg"] = error.Message };
                }
                context.Response.ContentType = "application/json";
                await context.Response.WriteAsync(result.ToJsonString());
            });
        }

        private void Get(string path, Func<FgRequest, JsonNode> handler, FgAuth auth = FgAuth.User) => Route("GET", path, handler, auth);

        private void Post(string path, Func<FgRequest, JsonNode> handler, FgAuth auth = FgAuth.User) => Route("POST", path, handler, auth);

        private void Patch(string path, Func<FgRequest, JsonNode> handler, FgAuth auth = FgAuth.User) => Route("PATCH", path, handler, auth);

        private void Delete(string path, Func<FgRequest, JsonNode> handler, FgAuth auth = FgAuth.User) => Route("DELETE", path, handler, auth);

        private JsonObject Me(FgRequest request)
        {
            return Store.UserJson(request.Account, Store.Users[request.Account]);
        }
    }
}
