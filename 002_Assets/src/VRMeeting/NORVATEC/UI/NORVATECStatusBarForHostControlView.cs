/*
 * Declares a host-control status bar that adds nothing to NORVATECStatusBarBaseView.
 */
namespace VRMeeting.NORVATEC.UI
{
	public class NORVATECStatusBarForHostControlView : NORVATECStatusBarBaseView
	{
	}
}
