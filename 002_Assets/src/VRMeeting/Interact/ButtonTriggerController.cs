using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Interact
{
    /// <summary>A custom scene's interactive button: pressing its button sets off the reactions and timelines.</summary>
    public class ButtonTriggerController : InteractTriggerBase
    {
        public bool isMultiPlayer;

        public void SetupButton(GameObject button)
        {
            button.GetComponent<InteractButton>().OnPressedUpEvent.AddListener(Trigger);
        }
    }
}
