using CommonComponent;

namespace VRMeeting.Menu
{
    /// <summary>
    /// A menu button that keeps a state (normal, clicked, disabled) and reacts to a hand's press.
    /// </summary>
    public class ContentButtonController : VRMeetingButtonController
    {
        public virtual void OnButtonPressed(Hand hand, InputInfo info)
        {
        }
    }
}
