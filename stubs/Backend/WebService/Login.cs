// Stand-in of the meeting web service's sign-in: seeded users and rooms, the room's token (seeded, else one per room for its members).
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static partial class BackendServer
    {
        /// <summary>
        /// POST /webservice/login { userName, roomId, password }: the user must be seeded ("users": userName, accountId,
        /// name, accessToken) and the password the room's ("rooms": roomId, password, host, a custom-scene room's customScene,
        /// an organisation room's token, hostCode); the answer is the account, its access token, the room, the room's token (else its
        /// session token, made at its first sign-in, the same for every member), its custom scene, whether the user hosts
        /// the room and, to its host, the room's host code. A refusal is a 401 whose body is ERROR_LOGIN_USER_NOT_FOUND, ERROR_LOGIN_ROOM_NOT_FOUND or
        /// ERROR_LOGIN_WRONG_PASSWORD.
        /// </summary>
        private static void MapLogin(WebApplication app, JsonNode seed)
        {
            JsonNode[] users = seed?["users"]?.AsArray().ToArray() ?? new JsonNode[0];
            JsonNode[] rooms = seed?["rooms"]?.AsArray().ToArray() ?? new JsonNode[0];
            ConcurrentDictionary<string, string> roomTokens = new ConcurrentDictionary<string, string>();

            app.MapPost("/webservice/login", (JsonNode body) =>
            {
                JsonNode user = users.FirstOrDefault(u => (string)u["userName"] == (string)body?["userName"]);
                JsonNode room = rooms.FirstOrDefault(r => (string)r["roomId"] == (string)body?["roomId"]);
                string refusal = user == null ? "ERROR_LOGIN_USER_NOT_FOUND"
                    : room == null ? "ERROR_LOGIN_ROOM_NOT_FOUND"
                    : (string)room["password"] != (string)body?["password"] ? "ERROR_LOGIN_WRONG_PASSWORD"
                    : null;
                if (refusal != null)
                {
                    return Results.Text(refusal, statusCode: StatusCodes.Status401Unauthorized);
                }
                string accountId = (string)user["accountId"];
                return Results.Json(new
                {
                    accountId,
                    name = (string)user["name"],
                    accessToken = (string)user["accessToken"],
                    roomId = (string)room["roomId"],
                    token = (string)room["token"] ?? roomTokens.GetOrAdd((string)room["roomId"], id => Guid.NewGuid().ToString("N")),
                    customScene = (string)room["customScene"],
                    isHost = (string)room["host"] == accountId,
                    hostCode = (string)room["host"] == accountId ? (string)room["hostCode"] : null,
                    isPersonal = (bool?)room["isPersonal"] ?? false,
                    isPersonalOffice = (bool?)room["isPersonalOffice"] ?? false,
                    permanentPublicWindows = (bool?)room["permanentPublicWindows"] ?? false,
                    paidType = (string)user["paidType"] ?? "Free"
                });
            });
        }
    }
}
