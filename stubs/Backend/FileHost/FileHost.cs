// Stand-in of the file/blob host that serves polygon-streaming model files by HTTP Range and takes their transfer statistics.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static partial class BackendServer
    {
        /// <summary>
        /// GET /files/{path}: a file of the seed folder ("folder", from the checkout's root) or one uploaded by PUT,
        /// with Range support (206, Content-Range); POST /api/cache-report: a CacheReport, kept per URL;
        /// GET /api/cache-report?url=: what is kept for that URL.
        /// </summary>
        static partial void MapFileHost(WebApplication app, JsonNode seed)
        {
            string folder = seed?["folder"]?.GetValue<string>();
            string root = folder == null ? null : Path.GetFullPath(Path.Combine(FileHostCheckoutRoot(), folder));
            ConcurrentDictionary<string, byte[]> uploads = new ConcurrentDictionary<string, byte[]>();
            ConcurrentDictionary<string, ConcurrentQueue<JsonNode>> reports = new ConcurrentDictionary<string, ConcurrentQueue<JsonNode>>();

            app.MapGet("/files/{**path}", (string path) =>
            {
                if (uploads.TryGetValue(path, out byte[] data))
                {
                    return Results.Bytes(data, "application/octet-stream", enableRangeProcessing: true);
                }
                string file = root == null ? null : Path.GetFullPath(Path.Combine(root, path));
                if (file == null || !file.StartsWith(root + Path.DirectorySeparatorChar) || !File.Exists(file))
                {
                    return Results.NotFound();
                }
                return Results.File(file, "application/octet-stream", enableRangeProcessing: true);
            });

            app.MapPut("/files/{**path}", async (string path, HttpRequest request) =>
            {
                MemoryStream body = new MemoryStream();
                await request.Body.CopyToAsync(body);
                uploads[path] = body.ToArray();
                return Results.Ok(new { path, length = body.Length });
            });

            app.MapPost("/api/cache-report", (JsonNode report) =>
            {
                string url = report?["url"]?.GetValue<string>();
                if (string.IsNullOrEmpty(url) || report["entries"] is not JsonArray)
                {
                    return Results.BadRequest();
                }
                reports.GetOrAdd(url, _ => new ConcurrentQueue<JsonNode>()).Enqueue(report);
                return Results.Ok(CacheReportTotals(url, reports));
            });

            app.MapGet("/api/cache-report", (string url) => Results.Ok(CacheReportTotals(url, reports)));
        }

        private static JsonObject CacheReportTotals(string url, ConcurrentDictionary<string, ConcurrentQueue<JsonNode>> reports)
        {
            JsonNode[] held = reports.TryGetValue(url, out ConcurrentQueue<JsonNode> queue) ? queue.ToArray() : new JsonNode[0];
            JsonNode[] entries = held.SelectMany(r => r["entries"].AsArray()).ToArray();
            return new JsonObject
            {
                ["url"] = url,
                ["reports"] = held.Length,
                ["entries"] = entries.Length,
                ["bytes"] = entries.Sum(e => e["length"].GetValue<long>())
            };
        }

        /// <summary>The nearest folder above the server that holds Program.sln (the working folder if none).</summary>
        private static string FileHostCheckoutRoot()
        {
            DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Program.sln")))
            {
                dir = dir.Parent;
            }
            return dir?.FullName ?? Directory.GetCurrentDirectory();
        }
    }
}
