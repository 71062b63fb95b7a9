/*
 * Adds nothing to GenieButtonController; it only gives this button its own type.
 */
namespace VRMeeting.Menu
{
	public class ModelMenuGenieButtonController : GenieButtonController
	{
	}
}
