// Stand-in of the telemetry and BI service: keeps the events the app sends and answers them back.
using System;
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
        /// Under /webservice: telemetry/event keeps an event (source, name, properties as JSON) with the time it came;
        /// telemetry/events answers the kept events, those of a source or of a name when the body names one.
        /// </summary>
        private static void MapTelemetry(WebApplication app)
        {
            List<JsonObject> events = new List<JsonObject>();

            app.MapPost("/webservice/telemetry/event", (JsonNode body) =>
            {
                JsonObject kept = new JsonObject
                {
                    ["source"] = (string)body["source"],
                    ["name"] = (string)body["name"],
                    ["properties"] = JsonNode.Parse((string)body["properties"] ?? "{}"),
                    ["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
                };
                lock (events)
                {
                    events.Add(kept);
                }
                return Results.Text("OK");
            });
            app.MapPost("/webservice/telemetry/events", (JsonNode body) =>
            {
                lock (events)
                {
                    return Results.Text(new JsonArray(events.Where(e => (body?["source"] == null || (string)e["source"] == (string)body["source"])
                        && (body?["name"] == null || (string)e["name"] == (string)body["name"])).Select(e => e.DeepClone()).ToArray()).ToJsonString(), "application/json");
                }
            });
        }
    }
}
