/*
 * A GenieButtonController subtype that adds no members of its own.
 */
namespace VRMeeting.Menu
{
	public class AnnotationGenieButtonController : GenieButtonController
	{
	}
}
