// Stand-in of the meeting web service's content-window routes: the windows published in rooms, and their locks.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static partial class BackendServer
    {
        /// <summary>
        /// Under /webservice/contentWindow: publish keeps a window (PublishedContentWindowData, by its guid) and answers it;
        /// unpublish forgets it; locked (isLocked), flat (isFlat) and lockTransform (lockTransform, kept as isLockTransform)
        /// change a kept window and answer it as kept. A window not kept is a 404 ERROR_CONTENT_WINDOW_NOT_FOUND.
        /// </summary>
        private static void MapContentWindows(WebApplication app)
        {
            ConcurrentDictionary<string, JsonObject> windows = new ConcurrentDictionary<string, JsonObject>();

            app.MapPost("/webservice/contentWindow/publish", (JsonObject body) =>
            {
                string guid = (string)body["guid"];
                if (string.IsNullOrEmpty(guid))
                {
                    return Results.Text("ERROR_CONTENT_WINDOW_NO_GUID", statusCode: StatusCodes.Status400BadRequest);
                }
                windows[guid] = body;
                return Results.Text(body.ToJsonString(), "application/json");
            });

            app.MapPost("/webservice/contentWindow/unpublish", (JsonNode body) =>
                windows.TryRemove((string)body["guid"], out _) ? Results.Text("OK") : WindowNotFound());

            IResult Update(JsonNode body, string field, string keptAs)
            {
                if (!windows.TryGetValue((string)body["guid"] ?? string.Empty, out JsonObject window))
                {
                    return WindowNotFound();
                }
                lock (window)
                {
                    window[keptAs] = (bool)body[field];
                    return Results.Text(window.ToJsonString(), "application/json");
                }
            }

            app.MapPost("/webservice/contentWindow/locked", (JsonNode body) => Update(body, "isLocked", "isLocked"));
            app.MapPost("/webservice/contentWindow/flat", (JsonNode body) => Update(body, "isFlat", "isFlat"));
            app.MapPost("/webservice/contentWindow/lockTransform", (JsonNode body) => Update(body, "lockTransform", "isLockTransform"));
        }

        private static IResult WindowNotFound()
        {
            return Results.Text("ERROR_CONTENT_WINDOW_NOT_FOUND", statusCode: StatusCodes.Status404NotFound);
        }
    }
}
