// Stand-in for the web service's address-book avatars: the head icon and snapshot URLs of users by iri.
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static partial class BackendServer
    {
        /// <summary>
        /// avatar_urls answers the seeded avatars of the asked iris (users without one are left out), their pictures (the
        /// seed's paths) as files of the file host.
        /// </summary>
        private static void MapAddressBookAvatars(WebApplication app, JsonNode seed)
        {
            app.MapPost("/webservice/addressbook/avatar_urls", async (HttpContext context) =>
            {
                JsonArray iris = (await JsonNode.ParseAsync(context.Request.Body))["iris"].AsArray();
                JsonNode[] avatars = seed.AsArray().Where(a => iris.Any(i => (string)i == (string)a["iri"])).Select(a => (JsonNode)new JsonObject
                {
                    ["iri"] = (string)a["iri"],
                    ["headIconUrl"] = FilesUrl(context.Request) + (string)a["headIconUrl"],
                    ["snapshotUrl"] = FilesUrl(context.Request) + (string)a["snapshotUrl"]
                }).ToArray();
                return Results.Text(new JsonObject { ["avatars"] = new JsonArray(avatars) }.ToJsonString(), "application/json");
            });
        }
    }
}
