namespace VRMeeting.NORVATEC.UI.ContentWindow
{
    /// <summary>Pages a web page window offers in desktop mode: the mobile sites ("m." hosts).</summary>
    public static class ForceDesktopModeWebViewActionHandler
    {
        public static bool CheckForceToDesktopMode(string inUrl)
        {
            return WebViewUrlHost.Get(inUrl).StartsWith("m.");
        }
    }
}
