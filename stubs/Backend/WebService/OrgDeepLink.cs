// Stand-in of the organisation deep-link service of the web service: stored pictures' URLs by their S3 keys (the file host's paths).
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static partial class BackendServer
    {
        /// <summary>POST /webservice/talratix/orgdeeplink/image_urls { s3Key }: { Urls: [ { Url } ] } of the file host's file, 404 when none.</summary>
        private static void MapOrgDeepLink(WebApplication app)
        {
            app.MapPost("/webservice/talratix/orgdeeplink/image_urls", (JsonNode body, HttpRequest request) =>
            {
                string key = (string)body["s3Key"] ?? string.Empty;
                return FileHostRead(key) == null ? Results.NotFound() : Results.Json(new JsonObject
                {
                    ["Urls"] = new JsonArray(new JsonObject { ["Url"] = FilesUrl(request) + key })
                });
            });
        }
    }
}
