using CommonComponent;
using UnityEngine.EventSystems;
using VRMeeting.Menu;

namespace VRMeeting.UI
{
    /// <summary>
    /// The pressable part of a tablet button: a hand's press goes to the button's controller above it
    /// (its state and event) and to OnPressedEvent.
    /// </summary>
    public class GenieVRButton : VRMeetingButton
    {
        public override void OnPointerClick(PointerEventData eventData)
        {
            ContentButtonController controller = GetComponentInParent<ContentButtonController>(false);
            if (null != controller)
            {
                InputInfo info = new InputInfo
                {
                    LeftControl = new ControllerInfo { controlManager = VRSystem.instance.LeftControllerManager },
                    RightControl = new ControllerInfo { controlManager = VRSystem.instance.RightControllerManager }
                };
                controller.OnButtonPressed(Hand.RIGHT, info);
            }
            base.OnPointerClick(eventData);
        }
    }
}
