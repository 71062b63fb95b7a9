// Stand-in of the meeting web service's 3D-model routes: the room's shared model records, the room's files (over the file host) and the polygon-streaming service's record of a streamed model.
using System;
using System.Collections.Generic;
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
        /// Under /webservice, each with the session token (else 401): content-room/models/add (a new record with the next id;
        /// answers the content with that record), content-room/models/update (a record's state and co-owners; 404 if none),
        /// content-room (every model record of the room, as { data: "{ models: [ { id, data, coOwnerIds } ] }" }),
        /// content-room/models/remove (the record of that id, if the room holds it; answers the content left),
        /// content-room/clear (removes them all);
        /// file/list (the file host's files in and below the folder filepath, each with its folder ("F/") and URL, and the
        /// S3 key of its thumbnail, its first page image, when it has pages; a folder holding a polygon-stream model "model.xrg"
        /// as one file with its polygon-streaming record; page and HLS conversions are not files) and file/download (a file's bytes).
        /// A picture that the file host's seed names in "pictures360" is listed with blobData.is360Img.
        /// GET /webservice/polygon-streaming/{path}: the record of a streamed model (its stream's URL and size).
        /// </summary>
        private static void MapContentRoomModels(WebApplication app)
        {
            Dictionary<string, List<JsonObject>> rooms = new Dictionary<string, List<JsonObject>>();
            int lastId = 0;

            app.MapPost("/webservice/content-room/models/add", (JsonNode body) => WithToken(body, () =>
            {
                lock (rooms)
                {
                    JsonObject model = new JsonObject { ["id"] = ++lastId, ["data"] = (string)body["data"], ["coOwnerIds"] = new JsonArray() };
                    RoomModels(rooms, body).Add(model);
                    return ContentRoom(new[] { model });
                }
            }));

            app.MapPost("/webservice/content-room/models/update", (JsonNode body) => WithToken(body, () =>
            {
                lock (rooms)
                {
                    JsonObject model = RoomModels(rooms, body).FirstOrDefault(m => (int)m["id"] == (int)body["id"]);
                    if (model == null)
                    {
                        return Results.NotFound();
                    }
                    model["data"] = (string)body["data"];
                    model["coOwnerIds"] = body["coOwnerIds"]?.DeepClone() ?? new JsonArray();
                    return ContentRoom(new[] { model });
                }
            }));

            app.MapPost("/webservice/content-room/models/remove", (JsonNode body) => WithToken(body, () =>
            {
                lock (rooms)
                {
                    List<JsonObject> models = RoomModels(rooms, body);
                    models.RemoveAll(m => (int)m["id"] == (int)body["id"]);
                    return ContentRoom(models);
                }
            }));

            app.MapPost("/webservice/content-room", (JsonNode body) => WithToken(body, () =>
            {
                lock (rooms)
                {
                    return ContentRoom(RoomModels(rooms, body));
                }
            }));

            app.MapPost("/webservice/content-room/clear", (JsonNode body) => WithToken(body, () =>
            {
                lock (rooms)
                {
                    RoomModels(rooms, body).Clear();
                    return ContentRoom(new JsonObject[0]);
                }
            }));

            app.MapPost("/webservice/file/list", (JsonNode body, HttpRequest request) => WithToken(body, () =>
            {
                string folder = (string)body["filepath"] ?? string.Empty;
                JsonArray files = new JsonArray();
                foreach (string root in fileHostRoots.Where(root => Directory.Exists(Path.Combine(root, folder))))
                {
                    Stack<string> dirs = new Stack<string>(new[] { Path.Combine(root, folder) });
                    while (dirs.Count > 0)
                    {
                        string dir = dirs.Pop();
                        string under = Path.GetRelativePath(root, dir).Replace('\\', '/').TrimStart('.');
                        if (File.Exists(Path.Combine(dir, "model.xrg")))
                        {
                            string polygonUrl = request.Scheme + "://" + request.Host + "/webservice/polygon-streaming/" + under;
                            files.Add(FileEntry(Path.GetDirectoryName(under).Replace('\\', '/'), Path.GetFileName(dir), Path.Combine(dir, "model.xrg"), new JsonObject { ["polygonService"] = new JsonObject { ["fileUrl"] = polygonUrl } }));
                            continue;
                        }
                        string folderPath = under.Length > 0 ? under + "/" : string.Empty;
                        foreach (string file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
                        {
                            string url = request.Scheme + "://" + request.Host + "/files/" + folderPath + Path.GetFileName(file);
                            JsonObject entry = FileEntry(folderPath, Path.GetFileName(file), file, new JsonObject { ["cdnServiceURL"] = url });
                            if (File.Exists(file + ".pages/1.png"))
                            {
                                entry["thumbnailS3Key"] = folderPath + Path.GetFileName(file) + ".pages/1.png";
                            }
                            if (fileHost360Pictures.Contains(folderPath + Path.GetFileName(file)))
                            {
                                entry["blobData"]["is360Img"] = true;
                            }
                            files.Add(entry);
                        }
                        foreach (string sub in Directory.GetDirectories(dir).Where(d => !d.EndsWith(".pages") && !d.EndsWith(".hls")).OrderByDescending(d => d, StringComparer.Ordinal))
                        {
                            dirs.Push(sub);
                        }
                    }
                }
                return Results.Json(new JsonObject { ["files"] = files });
            }));

            app.MapPost("/webservice/file/download", (JsonNode body) => WithToken(body, () =>
            {
                string folder = ((string)body["underFolder"] ?? string.Empty).TrimEnd('/');
                byte[] data = FileHostRead((folder.Length > 0 ? folder + "/" : string.Empty) + (string)body["filepath"]);
                return data == null ? Results.NotFound() : Results.Bytes(data, "application/octet-stream");
            }));

            app.MapGet("/webservice/polygon-streaming/{**path}", (string path, HttpRequest request) =>
            {
                byte[] stream = FileHostRead(path + "/model.xrg");
                if (stream == null)
                {
                    return Results.NotFound();
                }
                JsonObject data = new JsonObject
                {
                    ["id"] = path,
                    ["status"] = "ready",
                    ["downloadUrl"] = request.Scheme + "://" + request.Host + "/files/" + path,
                    ["fileSize"] = stream.Length
                };
                return Results.Json(new JsonObject { ["data"] = data, ["error"] = 0, ["version"] = "1" });
            });
        }

        private static IResult WithToken(JsonNode body, Func<IResult> answer)
        {
            return string.IsNullOrEmpty((string)body?["token"]) ? Results.Text("ERROR_TOKEN_REQUIRED", statusCode: StatusCodes.Status401Unauthorized) : answer();
        }

        private static List<JsonObject> RoomModels(Dictionary<string, List<JsonObject>> rooms, JsonNode body)
        {
            string roomId = (string)body["roomId"] ?? string.Empty;
            if (!rooms.TryGetValue(roomId, out List<JsonObject> models))
            {
                rooms[roomId] = models = new List<JsonObject>();
            }
            return models;
        }

        private static IResult ContentRoom(IEnumerable<JsonObject> models)
        {
            JsonObject content = new JsonObject { ["models"] = new JsonArray(models.Select(m => m.DeepClone()).ToArray()) };
            return Results.Json(new JsonObject { ["data"] = content.ToJsonString() });
        }

        private static JsonObject FileEntry(string folder, string name, string file, JsonObject blobData)
        {
            return new JsonObject
            {
                ["name"] = name,
                ["underFolder"] = folder,
                ["lastWriteTimeStamp"] = new DateTimeOffset(File.GetLastWriteTimeUtc(file)).ToUnixTimeMilliseconds(),
                ["blobData"] = blobData
            };
        }
    }
}
