// Stand-in of the meeting web service's store of each user's saved data: it accepts what a user saves.
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static partial class BackendServer
    {
        /// <summary>POST /webservice/personal-data/save {userId, currentData, totalData}: a user's data, answered OK.</summary>
        private static void MapPersonalData(WebApplication app)
        {
            app.MapPost("/webservice/personal-data/save", (JsonNode body) =>
            {
                string userId = (string)body?["userId"];
                if (string.IsNullOrEmpty(userId))
                {
                    return Results.Unauthorized();
                }
                return Results.Text("OK");
            });
        }
    }
}
