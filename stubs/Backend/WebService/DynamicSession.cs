// Stand-in for the web service's dynamic sessions: a session is joined by its ID and its host or participant code.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static partial class BackendServer
    {
        /// <summary>
        /// Sessions of the seed, their times given in minutes from the server's start. validate_id_and_code answers
        /// "invalid" unless the ID exists and the code is its host or participant code; else the session with its times.
        /// retrieve_time_period answers the sessions of a room token that overlap a period (Unix seconds) with their id
        /// (the ID as a number); retrieve_validate_user the accounts invited to a session (its validAccounts), and
        /// retrieve_user_validation "valid" when the account is one of them, else "invalid".
        /// </summary>
        private static void MapDynamicSession(WebApplication app, JsonNode seed)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            JsonObject[] sessions = seed.AsArray().Select(s =>
            {
                JsonObject session = s.DeepClone().AsObject();
                session["sessionStartTime"] = now + (long)session["startOffsetMinutes"] * 60;
                session["sessionEndTime"] = now + (long)session["endOffsetMinutes"] * 60;
                session["id"] = long.Parse((string)session["sessionId"]);
                return session;
            }).ToArray();
            app.MapPost("/webservice/talratix/dynamicsession/validate_id_and_code", async (HttpContext context) =>
            {
                JsonNode input = await JsonNode.ParseAsync(context.Request.Body);
                string code = (string)input["sessionCode"];
                JsonObject session = sessions.FirstOrDefault(s => (string)s["sessionId"] == (string)input["sessionId"]
                    && !string.IsNullOrEmpty(code) && (code == (string)s["dynamicRoomHostCode"] || code == (string)s["dynamicRoomPartCode"]));
                return Results.Text(session == null ? "\"invalid\"" : session.ToJsonString(), "application/json");
            });
            app.MapPost("/webservice/talratix/dynamicsession/retrieve_time_period", (JsonNode input) =>
            {
                JsonNode[] found = sessions.Where(s => (string)s["dynamicRoomToken"] == (string)input["token"]
                    && (long)s["sessionStartTime"] <= (long)input["endTimestamp"] && (long)s["sessionEndTime"] >= (long)input["startTimestamp"])
                    .Select(s => s.DeepClone()).ToArray();
                return Results.Json(new JsonObject { ["sessions"] = new JsonArray(found) });
            });
            app.MapPost("/webservice/talratix/dynamicsession/retrieve_validate_user", (JsonNode input) =>
            {
                JsonObject session = sessions.FirstOrDefault(s => (long)s["id"] == (long)input["sessionId"]);
                JsonNode[] accounts = (session?["validAccounts"]?.AsArray() ?? new JsonArray()).Select(a => (JsonNode)new JsonObject { ["accountId"] = (string)a }).ToArray();
                return Results.Json(new JsonObject { ["validAccounts"] = new JsonArray(accounts) });
            });
            app.MapPost("/webservice/talratix/dynamicsession/retrieve_user_validation", (JsonNode input) =>
            {
                JsonObject session = sessions.FirstOrDefault(s => (long)s["id"] == (long)input["sessionId"]);
                bool valid = session?["validAccounts"]?.AsArray().Any(a => (string)a == (string)input["accountId"]) ?? false;
                return Results.Text(valid ? "\"valid\"" : "\"invalid\"", "application/json");
            });
        }
    }
}
