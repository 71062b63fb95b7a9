// Stand-in of the meeting web service's store of each user's saved data.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static partial class BackendServer
    {
        /// <summary>POST /webservice/personal-data/save {userId, currentData, totalData}: kept as the user's data (OK).</summary>
        private static void MapPersonalData(WebApplication app)
        {
            ConcurrentDictionary<string, JsonNode> saved = new ConcurrentDictionary<string, JsonNode>();

            app.MapPost("/webservice/personal-data/save", (JsonNode body) =>
            {
                string userId = (string)body?["userId"];
                if (string.IsNullOrEmpty(userId))
                {
                    return Results.Unauthorized();
                }
                saved[userId] = body;
                return Results.Text("OK");
            });
        }
    }
}
