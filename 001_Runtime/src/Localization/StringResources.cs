namespace Localization
{
    /// <summary>
    /// The literals of the data sources, range reads and cache reports (SourceFactory, WebAssetCache,
    /// FileRangeReader, CachedDownloader); the model's literals stand in the other part of this class.
    /// </summary>
    public static partial class StringResources
    {
        /// <summary>Container file inside a model folder whose URL ends with '/'.</summary>
        public static string DecodedString11() => "{0}model.xrg";

        /// <summary>Container file inside a model folder whose URL has no trailing '/'.</summary>
        public static string DecodedString12() => "{0}/model.xrg";

        /// <summary>Second container form probed, for a folder URL ending with '/'.</summary>
        public static string DecodedString13() => "{0}model.xrgc";

        /// <summary>Second container form probed, for a folder URL without trailing '/'.</summary>
        public static string DecodedString14() => "{0}/model.xrgc";

        /// <summary>HLS playlist, not cached.</summary>
        public static string DecodedString15() => ".m3u8";

        /// <summary>HLS segment, not cached.</summary>
        public static string DecodedString16() => ".ts";

        public static string DecodedString17() => "";

        public static string DecodedString173() => "http";

        public static string DecodedString174() => "://";

        public static string DecodedString175() => "s://";

        public static string DecodedString176() => "[SourceFactory][CreateSourceAsync] No model container answers at ";

        public static string DecodedString177() => " with query ";

        public static string DecodedString178() => "[SourceFactory][CreateSourceAsync] Model container not found";

        /// <summary>Statistics endpoint of the host that serves the model ({0}: scheme and authority).</summary>
        public static string DecodedString179() => "{0}/api/cache-report";

        public static string DecodedString180() => "[WebAssetCache][GetDomain] Invalid url: ";

        public static string DecodedString186() => "GET";

        public static string DecodedString196() => "[FileRangeReader][ReadRange] Expected {0} bytes but read {1}";

        public static string DecodedString197() => "Range";

        public static string DecodedString198() => "bytes={0}-{1}";

        public static string DecodedString199() => "Accept-Encoding";

        public static string DecodedString200() => "identity";

        public static string DecodedString201() => "[WebAssetCache][Close] A cache report is being sent already";

        public static string DecodedString202() => "POST";

        public static string DecodedString203() => "Content-Type";

        public static string DecodedString204() => "application/json";

        public static string DecodedString205() => "[WebAssetCache][Close] Cache report failed: ";
    }
}
