// Stand-in of the meeting web service's host control: each room's host-control status and its members' locks, set by
// the room's hosts (their host code checked), read by every member.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static partial class BackendServer
    {
        /// <summary>
        /// Under /webservice, the room being the sign-in room whose token the request names (the login seed's "rooms":
        /// token, hostCode, tables): hostcontrol/status answers the room's status as last set ("{}" before),
        /// hostcontrol/status/set and hostcontrol/status/clear set it (data, a HostControlStatusData) or clear it;
        /// hostcontrol/individual/{lock} sets a lock (a field of HostControlIndividualUserData) of the slaveUserIds to isLock
        /// and answers their records, hostcontrol/individual answers the records of the slaveUserIds; a set or clear
        /// whose hostCode is not the room's is refused (403 ERROR_HOST_CODE_INVALID). hostcontrol/check_hostcode answers
        /// whether hostCode is the room's; meeting/tables answers the room's tables.
        /// </summary>
        private static void MapHostControl(WebApplication app, JsonNode login)
        {
            JsonNode[] rooms = login?["rooms"]?.AsArray().ToArray() ?? new JsonNode[0];
            string[] locks = { "isMute", "isLockTeleport", "isLockShare", "isLockToSeat", "isLockSnapshot", "isLockDrawing", "isLockLaser", "isLockTeamNote", "isLockEmoji" };
            Dictionary<string, string> statuses = new Dictionary<string, string>();
            Dictionary<string, JsonObject> records = new Dictionary<string, JsonObject>();

            JsonNode Room(JsonNode body) => rooms.FirstOrDefault(r => r["token"] != null && (string)r["token"] == (string)body?["token"]);
            bool IsHostCode(JsonNode body) => Room(body) != null && !string.IsNullOrEmpty((string)body["hostCode"]) && (string)Room(body)["hostCode"] == (string)body["hostCode"];
            IResult Refused() => Results.Text("ERROR_HOST_CODE_INVALID", statusCode: StatusCodes.Status403Forbidden);
            JsonObject Record(string token, string userId)
            {
                string key = token + "/" + userId;
                if (!records.TryGetValue(key, out JsonObject record))
                {
                    records[key] = record = new JsonObject { ["userId"] = userId };
                }
                return record;
            }
            IEnumerable<string> Members(JsonNode body) => body["slaveUserIds"]?.AsArray().Select(id => (string)id) ?? new string[0];
            IResult Records(JsonNode body) => Results.Text(new JsonArray(Members(body).Select(id => Record((string)body["token"], id).DeepClone()).ToArray()).ToJsonString(), "application/json");

            app.MapPost("/webservice/hostcontrol/status", (JsonNode body) =>
            {
                lock (records)
                {
                    return Results.Text(statuses.TryGetValue((string)body["token"], out string status) ? status : "{}", "application/json");
                }
            });
            app.MapPost("/webservice/hostcontrol/status/set", (JsonNode body) =>
            {
                lock (records)
                {
                    if (!IsHostCode(body)) return Refused();
                    statuses[(string)body["token"]] = (string)body["data"] ?? "{}";
                    return Results.Text(statuses[(string)body["token"]], "application/json");
                }
            });
            app.MapPost("/webservice/hostcontrol/status/clear", (JsonNode body) =>
            {
                lock (records)
                {
                    if (!IsHostCode(body)) return Refused();
                    statuses.Remove((string)body["token"]);
                    return Results.Text("{}", "application/json");
                }
            });
            app.MapPost("/webservice/hostcontrol/individual/{lockName}", (string lockName, JsonNode body) =>
            {
                lock (records)
                {
                    if (!locks.Contains(lockName)) return Results.NotFound();
                    if (!IsHostCode(body)) return Refused();
                    foreach (string id in Members(body))
                    {
                        Record((string)body["token"], id)[lockName] = (bool)body["isLock"];
                    }
                    return Records(body);
                }
            });
            app.MapPost("/webservice/hostcontrol/individual", (JsonNode body) =>
            {
                lock (records)
                {
                    return Records(body);
                }
            });
            app.MapPost("/webservice/hostcontrol/check_hostcode", (JsonNode body) => Results.Json(IsHostCode(body)));
            app.MapPost("/webservice/meeting/tables", (JsonNode body) => Results.Text((Room(body)?["tables"] ?? new JsonArray()).ToJsonString(), "application/json"));
        }
    }
}
