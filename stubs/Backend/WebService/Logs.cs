// Stand-in of the meeting web service's log upload for support: each uploaded log is kept under a new ticket number.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static partial class BackendServer
    {
        /// <summary>POST /webservice/log/upload {userId, roomId, log}: the log kept under the next ticket, answered as {ticketNumber}.</summary>
        private static void MapLogs(WebApplication app)
        {
            ConcurrentDictionary<int, JsonNode> logs = new ConcurrentDictionary<int, JsonNode>();
            int lastTicket = 1000;

            app.MapPost("/webservice/log/upload", (JsonNode body) =>
            {
                if (string.IsNullOrEmpty((string)body?["log"]))
                {
                    return Results.BadRequest("no log");
                }
                int ticket = Interlocked.Increment(ref lastTicket);
                logs[ticket] = body;
                return Results.Json(new { ticketNumber = ticket });
            });
        }
    }
}
