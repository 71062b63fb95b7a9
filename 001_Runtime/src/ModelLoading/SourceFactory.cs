/*
 * Picks a DataSource for a path. ParseLocation treats a path as remote only when it starts with
 * 'h' and passes PathMatcher.MatchesPrefix. Remote paths get a WebAssetCache, and when caching
 * applies the address is first resolved by probing two candidate URLs with one-byte reads. Local
 * paths get a FileRangeReader when the file exists, else a CachedDownloader under the streaming
 * assets folder on WebGL, else a StreamingAssetReader. URL building uses pooled StringBuilders,
 * rented and returned within ResolveUrlAsync.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Localization;
using UnityEngine;
using Valsafen;

namespace ModelLoading
{
    static class SourceFactory
    {
        static readonly StringBuilderPool s_Pool = new StringBuilderPool(5, 1024);
        
        struct ParsedLocation
        {
            public bool IsRemote;
            public string Url;
            public string Query;
            public bool UseCache;
        }

        /// <summary>
        /// The path must be non-empty, since url[0] is read before any other check; anything not
        /// starting with 'h' is local without further tests.
        /// </summary>
        static ParsedLocation ParseLocation(string url)
        {
            if (url[0] != 'h')
            {
                return new ParsedLocation {IsRemote = false};
            }

            if (PathMatcher.MatchesPrefix(url, '?'))
            {
                // Url is the text before the first '?', or the whole path when there is none;
                // Query is the rest, with the fallback string used when there is no '?' or it is
                // the last character. UseCache is false when Url ends with either fixed suffix.
                int pos = url.IndexOf('?');
                var source = url.AsSpan(0, pos == -1 ? url.Length : pos);
                var ishls = PathMatcher.EndsWith(source, StringResources.DecodedString15()) || PathMatcher.EndsWith(source, StringResources.DecodedString16());
                return new ParsedLocation {IsRemote = true, Url = source.ToString(), Query = pos < 0 || pos == url.Length - 1 ? StringResources.DecodedString17() : url.Substring(pos + 1), UseCache = !ishls};
            }

            return new ParsedLocation {IsRemote = false};
        }

        internal static async Task<DataSource> CreateSourceAsync(string path, CancellationToken cancellationToken)
        {
            var location = ParseLocation(path);
            if (location.IsRemote)
            {
                // Without caching, the original path, query included, goes to WebAssetCache
                // unchanged; with caching, path becomes the resolved URL, and a null or empty
                // result logs and throws.
                if (location.UseCache)
                {
                    path = await ResolveUrlAsync(location.Url, location.Query, cancellationToken);
                    if (string.IsNullOrEmpty(path))
                    {
                        Debug.LogError(StringResources.DecodedString176() + location.Url + StringResources.DecodedString177() + location.Query);
                        throw new Exception(StringResources.DecodedString178());
                    }
                }
                
                return new WebAssetCache(path);
            }
            
            if (File.Exists(path))
            {
                return new FileRangeReader(path);
            }

            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                return new CachedDownloader(Path.Combine(Application.streamingAssetsPath, path), cancellationToken);
            }
            return new StreamingAssetReader(path);
        }

        /// <summary>
        /// Tries the first candidate URL, then the second, keeping the first whose one-byte read at
        /// offset 0 returns non-null. If neither does, it returns the fallback string, which the
        /// caller tests with IsNullOrEmpty. Each URL is copied out with ToString before the builder
        /// goes back to the pool in finally, which also runs on cancellation or exceptions.
        /// </summary>
        static async Task<string> ResolveUrlAsync(string folder, string query, CancellationToken cancellationToken)
        {
            var sb = s_Pool.Rent();
            try
            {
                AppendXrgUrl(folder, query, sb);
                var result = sb.ToString();
                if (await new WebAssetCache(result).ReadRange(0, 1, cancellationToken) != null)
                {
                    return result;
                }

                // Without Clear the second candidate would be appended after the first.
                sb.Clear();
                AppendXrgcUrl(folder, query, sb);
                var xrgcUrl = sb.ToString();
                if (await new WebAssetCache(xrgcUrl).ReadRange(0, 1, cancellationToken) != null)
                {
                    return xrgcUrl;
                }
            }
            finally
            {
                s_Pool.Return(sb);
            }

            return StringResources.DecodedString17();
        }

        static void AppendXrgUrl(string folderUrl, string query, StringBuilder sb)
        {
            if (string.IsNullOrEmpty(folderUrl))return;
            // The format is chosen by whether folderUrl ends with '/'; an empty folderUrl appends
            // nothing.
            sb.AppendFormat(folderUrl[folderUrl.Length - 1] != '/' ? StringResources.DecodedString12() : StringResources.DecodedString11(), folderUrl);
            AppendQuery(query, sb);
        }
        
        static void AppendXrgcUrl(string folderUrl, string query, StringBuilder sb)
        {
            if (string.IsNullOrEmpty(folderUrl))return;
            sb.AppendFormat(folderUrl[folderUrl.Length - 1] != '/' ? StringResources.DecodedString14() : StringResources.DecodedString13(), folderUrl);
            AppendQuery(query, sb);
        }
        
        /// <summary>
        /// クエリを付与する
        /// </summary>
        static void AppendQuery(string query, StringBuilder sb)
        {
            if (!string.IsNullOrEmpty(query))
            {
                sb.Append('?');
                sb.Append(query);
            }
        }

        internal class PathMatcher
        {
            /// <summary>
            /// Returns false if separator appears within the first head-plus-first characters, if
            /// the path is shorter than head or does not start with it, or if it is shorter than
            /// head plus the longer of first and second, even when the shorter one would match.
            /// Otherwise it returns true when the characters right after head equal first or equal
            /// second.
            /// </summary>
            public static bool MatchesPrefix(string path, char separator)
            {
                var head = StringResources.DecodedString173();
                var first = StringResources.DecodedString174();
                var second = StringResources.DecodedString175();

                int limit = Math.Min(path.Length, head.Length + first.Length);
                for (int i = 0; i < limit; i++)
                {
                    if (path[i] == separator)
                    {
                        return false;
                    }
                }

                if (path.Length < head.Length)
                {
                    return false;
                }

                for (int i = 0; i < head.Length; i++)
                {
                    if (path[i] != head[i])
                    {
                        return false;
                    }
                }

                int longest = Math.Max(first.Length, second.Length);
                if (path.Length < head.Length + longest)
                {
                    return false;
                }

                bool matchFirst = true;
                bool matchSecond = true;
                for (int i = 0; i < longest; i++)
                {
                    if (i < first.Length && path[head.Length + i] != first[i])
                    {
                        matchFirst = false;
                    }

                    if (i < second.Length && path[head.Length + i] != second[i])
                    {
                        matchSecond = false;
                    }
                }

                return matchFirst | matchSecond;
            }

            public static bool EndsWith(ReadOnlySpan<char> span, string suffix)
            {
                if (span.Length < suffix.Length)
                {
                    return false;
                }

                return span.Slice(span.Length - suffix.Length).SequenceEqual(suffix.AsSpan());
            }
        }
    }
}
