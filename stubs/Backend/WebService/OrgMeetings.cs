// Stand-in for the web service's organisation meetings: the rooms of an organisation and their types, from the seed.
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static partial class BackendServer
    {
        /// <summary>
        /// POST /webservice/org/meetings { orgId }: the seeded meetings of that organisation (buildings are of type
        /// "container"; a space names its building's room token in belongToContainer), as { meetings: [...] }.
        /// </summary>
        private static void MapOrgMeetings(WebApplication app, JsonNode seed)
        {
            JsonNode[] meetings = seed?.AsArray().ToArray() ?? new JsonNode[0];
            app.MapPost("/webservice/org/meetings", (JsonNode body) =>
            {
                string orgId = (string)body?["orgId"];
                JsonArray orgMeetings = new JsonArray(meetings.Where(m => (string)m["orgId"] == orgId).Select(m => m.DeepClone()).ToArray());
                return Results.Text(new JsonObject { ["meetings"] = orgMeetings }.ToJsonString(), "application/json");
            });
        }
    }
}
