namespace VRMeeting.NORVATEC.UI.ContentWindow
{
    /// <summary>What a web page window does for Vimeo pages: knowing one.</summary>
    public static class VimeoWebViewActionHandler
    {
        public static bool CheckIsVimeo(string inUrl)
        {
            return WebViewUrlHost.IsSite(inUrl, "vimeo.com");
        }
    }
}
