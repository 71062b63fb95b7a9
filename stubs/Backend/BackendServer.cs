// Stand-in of every remote service the client calls (FriendGraph, OMC, meeting web service, dynamic session, file host).
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Backend
{
    /// <summary>Builds the server: each service area maps its routes over its part of seed.json.</summary>
    public static partial class BackendServer
    {
        /// <summary>Starts the server on the given URL (port 0 picks a free one); the bound address is in BaseUrl(app).</summary>
        public static WebApplication Start(string url = "http://127.0.0.1:0", Action<JsonNode> editSeed = null)
        {
            WebApplication app = Build(new[] { "--urls", url }, editSeed);
            app.Start();
            return app;
        }

        public static string BaseUrl(WebApplication app)
        {
            return app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        }

        /// <summary>The server over seed.json (a test may edit its own copy of the seed first).</summary>
        public static WebApplication Build(string[] args, Action<JsonNode> editSeed = null)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ContentRootPath = AppContext.BaseDirectory
            });
            builder.Logging.ClearProviders();
            WebApplication app = builder.Build();
            app.UseWebSockets();
            JsonNode seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            editSeed?.Invoke(seed);
            MapFriendGraph(app, seed["friendGraph"]);
            MapFileHost(app, seed["fileHost"]);
            MapWebService(app, seed["webService"]);
            MapOmc(app, seed["omc"], seed["friendGraph"]["accounts"]);
            return app;
        }

        static partial void MapFriendGraph(WebApplication app, JsonNode seed);

        static partial void MapFileHost(WebApplication app, JsonNode seed);

        static partial void MapWebService(WebApplication app, JsonNode seed);

        static partial void MapOmc(WebApplication app, JsonNode seed, JsonNode accounts);
    }
}
