using CommonComponent;

namespace VRMeeting
{
    /// <summary>
    /// Runs the web service helper's requests (coroutines) in the scene.
    /// </summary>
    public class WebRequestManager : ManagerComponent<WebRequestManager>
    {
        /// <summary>The server the user signs in to (the web service's address).</summary>
        public string GetCurrentSelectedLoginServerLocation()
        {
            return VrMeetingWebServiceHelper.WebServiceUrl;
        }
    }
}
