// Stand-in of the meeting web service's sharing routes: the room's presenter, shared documents' pages (the images the
// file host holds for each page, a PDF's blank page made when none is held), the shared PDF's view, and the HLS conversions of presentation pages and movies.
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using SkiaSharp;

namespace Backend
{
    public static partial class BackendServer
    {
        /// <summary>
        /// Under /webservice: presenter/set (refused while another user presents) and presenter/clear, by room token;
        /// document/total-pages (a PDF's from the PDF, else the page images') and document/page (the page's image URL) over
        /// "PATH.pages/N.png" of the file host (for a PDF without it, a blank image of the page's size is made and kept there);
        /// pdf/share-status (the shared PDF's page and view, answers the view as room data); ppt/hls/open
        /// ("PATH.pages/N/master.m3u8") and ppt/close; movie/hls/open ("PATH.hls/master.m3u8") and movie/rtsp/open.
        /// </summary>
        private static void MapSharing(WebApplication app)
        {
            ConcurrentDictionary<string, string> presenters = new ConcurrentDictionary<string, string>();
            ConcurrentDictionary<string, string> openStreams = new ConcurrentDictionary<string, string>();

            app.MapPost("/webservice/presenter/set", (JsonNode body) =>
            {
                string token = (string)body["token"], uid = (string)body["Uid"];
                string presenter = presenters.GetOrAdd(token, uid);
                return presenter == uid ? Results.Text("OK") : Results.Text("ERROR_SET_PRESENTER_DATA_PRESENTER_ALREADY_EXISTED", statusCode: 409);
            });

            app.MapPost("/webservice/presenter/clear", (JsonNode body) =>
            {
                bool cleared = presenters.TryRemove(new System.Collections.Generic.KeyValuePair<string, string>((string)body["token"], (string)body["Uid"]));
                return Results.Text(cleared ? "OK" : "NOT_PRESENTER");
            });

            app.MapPost("/webservice/document/total-pages", (JsonNode body) =>
            {
                int pages = 0;
                byte[] pdf = PdfBytes(FilePath(body));
                if (pdf != null)
                {
                    using (UglyToad.PdfPig.PdfDocument document = UglyToad.PdfPig.PdfDocument.Open(pdf))
                    {
                        pages = document.NumberOfPages;
                    }
                }
                while (pdf == null && FileHostRead(FilePath(body) + ".pages/" + (pages + 1) + ".png") != null) pages++;
                return pages == 0 ? Results.NotFound() : Results.Json(pages);
            });

            app.MapPost("/webservice/document/page", (JsonNode body, HttpRequest request) =>
            {
                string page = FilePath(body) + ".pages/" + (int)body["PageIndex"] + ".png";
                byte[] image = FileHostRead(page);
                if (image == null && BlankPdfPage(FilePath(body), (int)body["PageIndex"]) is byte[] blank)
                {
                    fileHostUploads[page] = image = blank;
                }
                return image == null ? Results.NotFound() : Results.Text(FilesUrl(request) + page);
            });

            app.MapPost("/webservice/pdf/share-status", (JsonNode body) =>
            {
                JsonObject view = new JsonObject { ["moveX"] = (float)body["moveX"], ["moveY"] = (float)body["moveY"], ["scale"] = (float)body["scale"] };
                return Results.Json(new JsonObject { ["data"] = view.ToJsonString() });
            });

            app.MapPost("/webservice/ppt/hls/open", (JsonNode body, HttpRequest request) =>
            {
                string hlsFilePath = FilePath(body) + ".pages/" + (int)body["PageIndex"] + "/master.m3u8";
                openStreams[(string)body["token"]] = FilePath(body);
                return HlsData(body, hlsFilePath, request);
            });

            app.MapPost("/webservice/ppt/close", (JsonNode body) =>
            {
                bool closed = openStreams.TryRemove(new System.Collections.Generic.KeyValuePair<string, string>((string)body["token"], FilePath(body)));
                return Results.Text(closed ? "OK" : "NOT_OPEN");
            });

            app.MapPost("/webservice/movie/hls/open", (JsonNode body, HttpRequest request) => HlsData(body, FilePath(body) + ".hls/master.m3u8", request));

            app.MapPost("/webservice/movie/rtsp/open", (JsonNode body, HttpRequest request) =>
                FileHostRead(FilePath(body) + ".hls/master.m3u8") == null ? Results.NotFound() : Results.Json("rtsp://" + request.Host + "/" + FilePath(body)));
        }

        /// <summary>A blank PNG of the size of a PDF's page (its points as pixels), or null when the file is no PDF or has no such page.</summary>
        private static byte[] BlankPdfPage(string path, int pageIndex)
        {
            byte[] pdf = PdfBytes(path);
            if (pdf == null)
            {
                return null;
            }
            using (UglyToad.PdfPig.PdfDocument document = UglyToad.PdfPig.PdfDocument.Open(pdf))
            {
                if (pageIndex < 1 || pageIndex > document.NumberOfPages)
                {
                    return null;
                }
                UglyToad.PdfPig.Content.Page page = document.GetPage(pageIndex);
                using (SKBitmap bitmap = new SKBitmap((int)page.Width, (int)page.Height))
                {
                    bitmap.Erase(SKColors.White);
                    return bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray();
                }
            }
        }

        /// <summary>A PDF's bytes from the file host; null when the path names no PDF or the host holds none.</summary>
        private static byte[] PdfBytes(string path)
        {
            return path.EndsWith(".pdf", System.StringComparison.OrdinalIgnoreCase) ? FileHostRead(path) : null;
        }

        private static string FilePath(JsonNode body)
        {
            return (string)body["underFolder"] + (string)body["filepath"];
        }

        private static string FilesUrl(HttpRequest request)
        {
            return request.Scheme + "://" + request.Host + "/files/";
        }

        /// <summary>MovieHlsData of a master playlist: where it is and how long it plays (the #EXTINF of its media playlist).</summary>
        private static IResult HlsData(JsonNode body, string hlsFilePath, HttpRequest request)
        {
            byte[] master = FileHostRead(hlsFilePath);
            if (master == null)
            {
                return Results.NotFound();
            }
            string folder = hlsFilePath.Substring(0, hlsFilePath.LastIndexOf('/') + 1);
            string media = Encoding.UTF8.GetString(master).Split('\n').Select(l => l.Trim()).First(l => l.EndsWith(".m3u8"));
            float duration = Encoding.UTF8.GetString(FileHostRead(folder + media)).Split('\n').Where(l => l.StartsWith("#EXTINF:"))
                .Sum(l => float.Parse(l.Substring(8).Split(',')[0], System.Globalization.CultureInfo.InvariantCulture));
            return Results.Json(new JsonObject
            {
                ["filename"] = (string)body["filepath"],
                ["underFolder"] = (string)body["underFolder"],
                ["hlsBaseUrl"] = FilesUrl(request),
                ["hlsFilePath"] = hlsFilePath,
                ["totalVideoDuration"] = duration
            });
        }
    }
}
