using UnityEngine;

namespace VRMeeting.Menu.InteractionMenu
{
    /// <summary>A switch beside a button: shows whether what the button turns on is on.</summary>
    public class SwitchButtonCtrl : MonoBehaviour
    {
        [SerializeField]
        private bool isOn;

        public bool IsOn
        {
            get { return isOn; }
        }

        public void SetDefaultValue(bool value)
        {
            isOn = value;
        }
    }
}
