/*
 * A genie button with no behaviour beyond GenieButtonController's.
 */
namespace VRMeeting.Menu
{
	public class ScreenCaptureGenieButtonController : GenieButtonController
	{
	}
}
