using CommonComponent;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
	/// <summary>The tablet's file browser button: a viewer's Back (FileBrowserOpenCommandEvent) opens the browser as the button does.</summary>
	public class FileBrowserGenieButtonController : GenieButtonController
	{
		private void OnEnable()
		{
			EventBus.StartListeningEvent<FileBrowserOpenCommandEvent>(OnFileBrowserOpenCommandEvent);
		}

		private void OnDisable()
		{
			EventBus.StopListeningEvent<FileBrowserOpenCommandEvent>(OnFileBrowserOpenCommandEvent);
		}

		private void OnFileBrowserOpenCommandEvent(FileBrowserOpenCommandEvent theEvent)
		{
			SetBtnState(BtnState.Clicked);
			SendPressEvent(Hand.RIGHT, new InputInfo());
		}
	}
}
