/*
 * A genie button controller that adds nothing to its base class.
 */
namespace VRMeeting.Menu
{
	public class EmojiGenieButtonController : GenieButtonController
	{
	}
}
