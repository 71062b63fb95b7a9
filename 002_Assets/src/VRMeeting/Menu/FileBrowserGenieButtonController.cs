namespace VRMeeting.Menu
{
	public class FileBrowserGenieButtonController : GenieButtonController
	{
	}
}
