// Stand-in of the meeting web service's log upload for support: each uploaded log gets a new ticket number.
using System.Text.Json.Nodes;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static partial class BackendServer
    {
        /// <summary>POST /webservice/log/upload {userId, roomId, log}: a log gets the next ticket, answered as {ticketNumber}.</summary>
        private static void MapLogs(WebApplication app)
        {
            int lastTicket = 1000;

            app.MapPost("/webservice/log/upload", (JsonNode body) =>
            {
                if (string.IsNullOrEmpty((string)body?["log"]))
                {
                    return Results.BadRequest("no log");
                }
                int ticket = Interlocked.Increment(ref lastTicket);
                return Results.Json(new { ticketNumber = ticket });
            });
        }
    }
}
