using System;

namespace VRMeeting.NORVATEC.UI.ContentWindow
{
    /// <summary>What a web page window does for YouTube pages: knowing one.</summary>
    public static class YoutubeWebViewActionHandler
    {
        public static bool CheckIsYoutube(string inUrl)
        {
            return WebViewUrlHost.IsSite(inUrl, "youtube.com") || WebViewUrlHost.IsSite(inUrl, "youtu.be");
        }
    }

    /// <summary>The host of a web page's URL.</summary>
    internal static class WebViewUrlHost
    {
        public static string Get(string inUrl)
        {
            Uri tempUri;
            return Uri.TryCreate(inUrl, UriKind.Absolute, out tempUri) ? tempUri.Host.ToLowerInvariant() : string.Empty;
        }

        /// <summary>The URL is of the site (its host or a subdomain of it).</summary>
        public static bool IsSite(string inUrl, string inSite)
        {
            string tempHost = Get(inUrl);
            return tempHost == inSite || tempHost.EndsWith("." + inSite);
        }
    }
}
