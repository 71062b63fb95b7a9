using CommonComponent;

namespace VRMeeting
{
    /// <summary>
    /// Runs the web service helper's requests (coroutines) in the scene.
    /// </summary>
    public class WebRequestManager : ManagerComponent<WebRequestManager>
    {
    }
}
