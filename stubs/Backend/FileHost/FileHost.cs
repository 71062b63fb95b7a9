// Stand-in of the file/blob host that serves polygon-streaming model files by HTTP Range, takes their transfer statistics, and serves the meeting's shared files.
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
        private static readonly ConcurrentDictionary<string, byte[]> fileHostUploads = new ConcurrentDictionary<string, byte[]>();
        private static string[] fileHostRoots = new string[0];
        private static string[] fileHost360Pictures = new string[0];

        /// <summary>
        /// GET /files/{path}: a file of the seed folders ("folders", from the checkout's root) or one uploaded by PUT,
        /// with Range support (206, Content-Range); POST /api/cache-report: a CacheReport, kept per URL;
        /// GET /api/cache-report?url=: what is kept for that URL. The seed's "pictures360" names the hosted 360 pictures (by path).
        /// </summary>
        static partial void MapFileHost(WebApplication app, JsonNode seed)
        {
            fileHostRoots = (seed?["folders"]?.AsArray() ?? new JsonArray()).Select(f => Path.GetFullPath(Path.Combine(FileHostCheckoutRoot(), f.GetValue<string>()))).ToArray();
            fileHost360Pictures = (seed?["pictures360"]?.AsArray() ?? new JsonArray()).Select(p => p.GetValue<string>()).ToArray();
            ConcurrentDictionary<string, byte[]> uploads = fileHostUploads;
            uploads.Clear();
            ConcurrentDictionary<string, ConcurrentQueue<JsonNode>> reports = new ConcurrentDictionary<string, ConcurrentQueue<JsonNode>>();

            app.MapGet("/files/{**path}", (string path) =>
            {
                if (uploads.TryGetValue(path, out byte[] data))
                {
                    return Results.Bytes(data, "application/octet-stream", enableRangeProcessing: true);
                }
                string file = FileHostFile(path);
                if (file == null)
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

        /// <summary>The file of a seed folder at the path (the first folder that holds it), or null.</summary>
        private static string FileHostFile(string path)
        {
            foreach (string root in fileHostRoots)
            {
                string file = Path.GetFullPath(Path.Combine(root, path));
                if (file.StartsWith(root + Path.DirectorySeparatorChar) && File.Exists(file))
                {
                    return file;
                }
            }
            return null;
        }

        /// <summary>The bytes of a hosted file (uploaded or of a seed folder), or null.</summary>
        private static byte[] FileHostRead(string path)
        {
            if (fileHostUploads.TryGetValue(path, out byte[] data))
            {
                return data;
            }
            string file = FileHostFile(path);
            return file == null ? null : File.ReadAllBytes(file);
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
