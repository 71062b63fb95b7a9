/*
 * Keeps toggle buttons in the order they were added and parents each under contentRoot. Each
 * button's press turns on only that button. The group owns the buttons and destroys them when they
 * are removed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.UI
{
    /// <summary>
    /// A group of toggle buttons under one content object (named Item 1, Item 2, ...): pressing one turns it on and the
    /// others off.
    /// </summary>
    public class ToggleGroupButtonCtrl : MonoBehaviour
    {
        [SerializeField] private Transform contentRoot;

        private readonly List<ToggleButtonCtrl> toggleBtns = new List<ToggleButtonCtrl>();

        public void AddToggleBtn(ToggleButtonCtrl toggleBtn)
        {
            toggleBtns.Add(toggleBtn);
            // Numbering counts from 1 after the Add, so the third button becomes Item 3. After
            // RemoveAllToggleBtns, numbering restarts at Item 1.
            toggleBtn.name = "Item " + toggleBtns.Count;
            toggleBtn.transform.SetParent(contentRoot, false);
            toggleBtn.SetOn(false);
            toggleBtn.PressedCallback = () => SetOnlyOn(toggleBtn);
        }

        public void SetInitToggleBtn(ToggleButtonCtrl toggleBtn)
        {
            SetOnlyOn(toggleBtn);
        }

        public void RemoveAllToggleBtns()
        {
            foreach (ToggleButtonCtrl toggleBtn in toggleBtns)
            {
                Destroy(toggleBtn.gameObject);
            }
            toggleBtns.Clear();
        }

        private void SetOnlyOn(ToggleButtonCtrl onBtn)
        {
            foreach (ToggleButtonCtrl toggleBtn in toggleBtns)
            {
                // A button not in the list turns every listed one off.
                toggleBtn.SetOn(toggleBtn == onBtn);
            }
        }
    }
}
