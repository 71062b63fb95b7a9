using System;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.UI
{
    /// <summary>A button of a toggle group: shows whether it is on; while disabled (e.g. scrolled out of view) it takes no press.</summary>
    public class ToggleButtonCtrl : MonoBehaviour
    {
        [SerializeField] private InteractButton button;
        [SerializeField] private GameObject onObj;

        public Action PressedCallback { get; set; }

        private void Awake()
        {
            button.OnPressedUpEvent.AddListener(() => PressedCallback?.Invoke());
        }

        public void SetOn(bool isOn)
        {
            onObj.SetActive(isOn);
        }

        public void SetEnable(bool isEnable)
        {
            button.SetBtnEnable(isEnable);
        }
    }
}
