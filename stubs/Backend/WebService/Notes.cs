// Stand-in of the meeting web service's note storage: the size of the images each user uploads, and each user's plan limit.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static partial class BackendServer
    {
        /// <summary>
        /// POST /webservice/note/uploaded-size {UserId}: {UploadedSize, SizeLimit} of the user's notes and plan;
        /// POST /webservice/note/upload {UserId, Png (base64), Width, Height, IsPublished}: the image kept (413 past the
        /// plan's limit), then the same answer. Seed: "plans" (bytes per plan), "userPlans" (Lite when not listed),
        /// "uploaded" ({userId, size}: notes stored before).
        /// </summary>
        private static void MapNotes(WebApplication app, JsonNode seed)
        {
            JsonObject plans = seed?["plans"]?.AsObject() ?? new JsonObject();
            JsonObject userPlans = seed?["userPlans"]?.AsObject() ?? new JsonObject();
            ConcurrentDictionary<string, long> uploaded = new ConcurrentDictionary<string, long>();
            foreach (JsonNode note in seed?["uploaded"]?.AsArray() ?? new JsonArray())
            {
                uploaded.AddOrUpdate(note["userId"].GetValue<string>(), note["size"].GetValue<long>(), (_, size) => size + note["size"].GetValue<long>());
            }

            long SizeLimit(string userId) => plans[userPlans[userId]?.GetValue<string>() ?? "Lite"].GetValue<long>();
            JsonObject Storage(string userId) => new JsonObject { ["UploadedSize"] = uploaded.GetValueOrDefault(userId), ["SizeLimit"] = SizeLimit(userId) };

            app.MapPost("/webservice/note/uploaded-size", (JsonNode body) =>
            {
                string userId = body?["UserId"]?.GetValue<string>();
                return string.IsNullOrEmpty(userId) ? Results.Unauthorized() : Results.Ok(Storage(userId));
            });

            app.MapPost("/webservice/note/upload", (JsonNode body) =>
            {
                string userId = body?["UserId"]?.GetValue<string>();
                if (string.IsNullOrEmpty(userId))
                {
                    return Results.Unauthorized();
                }
                byte[] png;
                try
                {
                    png = Convert.FromBase64String(body["Png"]?.GetValue<string>() ?? "");
                }
                catch (FormatException)
                {
                    return Results.BadRequest("Png is no base64");
                }
                if (png.Length == 0)
                {
                    return Results.BadRequest("no image");
                }
                if (uploaded.GetValueOrDefault(userId) + png.Length > SizeLimit(userId))
                {
                    return Results.Text("storage limit of the plan exceeded", statusCode: StatusCodes.Status413PayloadTooLarge);
                }
                uploaded.AddOrUpdate(userId, png.Length, (_, size) => size + png.Length);
                return Results.Ok(Storage(userId));
            });
        }
    }
}
