using VRMeeting.Data;

namespace VRMeeting
{
    /// <summary>
    /// The web service's requests of the organisation's deep links: the URLs of stored pictures by their S3 keys.
    /// </summary>
    public class VrMeetingWebServiceHelperForTalratixOrgDeepLink : VrMeetingWebServiceHelper
    {
        /// <summary>Answers UrlsData (JSON): a URL the picture of that key downloads from.</summary>
        public void RetrieveDeepLinkImageUrlByS3KeyRequest(RetrieveDeepLinkImageUrlByS3KeyInputData input, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Run(SendJsonRequest("talratix/orgdeeplink/image_urls", input, str => inCb?.Invoke(str), str => inErrCb?.Invoke(str)));
        }
    }
}
