using CommonComponent;
using VRMeeting.Events.UsersProfile;

namespace VRMeeting.Menu
{
	/// <summary>The tablet's profile button: opens the user profile panel, or closes it when it is open.</summary>
	public class UserProfileGenieButtonController : GenieButtonController
	{
		public override void OnButtonPressed(Hand hand, InputInfo info)
		{
			EventBus.TriggerEvent(new OpenOrCloseUserProfilePanelEvent());
		}
	}
}
