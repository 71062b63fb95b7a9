// Stand-in of the web service's organisation rooms: the OMC seed's buildings (container rooms) and spaces as meetings.
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static partial class BackendServer
    {
        /// <summary>
        /// The rooms of the organisations an account belongs to, from the OMC seed: a building is a "container" room, a
        /// space a room of its type in its building's organisation (belongToContainer names the building); roomId,
        /// versionInfo, customScene, deepLink, bulletinTag and hostCode are the seed's. locked answers whether a room is locked.
        /// </summary>
        private static void MapOrgMeeting(WebApplication app, JsonNode omc)
        {
            JsonObject[] buildings = omc["buildings"].AsArray().Cast<JsonObject>().ToArray();
            JsonObject[] rooms = buildings.Select(b => Meeting(b, (string)b["building_id"], "container", (string)b["org_id"]))
                .Concat(omc["spaces"].AsArray().Cast<JsonObject>().Select(s => Meeting(s, (string)s["space_id"], (string)s["type"],
                    (string)buildings.First(b => (string)b["building_id"] == (string)s["building_id"])["org_id"])))
                .ToArray();

            app.MapPost("/webservice/talratix/orgmeeting/list", (JsonNode body) =>
            {
                JsonNode user = omc["users"].AsArray().FirstOrDefault(u => (string)u["acc_id"] == (string)body["acc_id"]);
                string[] orgs = user == null ? new string[0] : user["orgs"].AsArray().Select(o => (string)o["org_id"]).ToArray();
                return Results.Json(new JsonObject { ["meetings"] = new JsonArray(rooms.Where(r => orgs.Contains((string)r["orgId"])).Select(r => r.DeepClone()).ToArray()) });
            });
            app.MapPost("/webservice/talratix/orgmeeting/locked", (JsonNode body) =>
            {
                JsonObject space = omc["spaces"].AsArray().Cast<JsonObject>().FirstOrDefault(s => (string)s["space_id"] == (string)body["room_token"]);
                return Results.Json((bool?)space?["locked"] ?? false);
            });
        }

        private static JsonObject Meeting(JsonObject place, string token, string type, string orgId)
        {
            return new JsonObject
            {
                ["name"] = (string)place["name"],
                ["roomId"] = (string)place["roomId"] ?? token,
                ["roomToken"] = token,
                ["orgId"] = orgId,
                ["orgMeetingType"] = type,
                ["belongToContainer"] = type == "container" ? null : (string)place["building_id"],
                ["versionInfo"] = (string)place["versionInfo"],
                ["customScene"] = (string)place["customScene"],
                ["deepLink"] = (string)place["deepLink"],
                ["bulletinTag"] = (string)place["bulletinTag"],
                ["hostCode"] = (string)place["hostCode"]
            };
        }
    }
}
