/*
 * One list row bound to one placed object. Its toggle reports presses to the panel, while
 * SetFocused sets the shown state without raising a press.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.PlacedObjects
{
    /// <summary>A row of the placed-objects panel's lists: the object's name; pressing it focuses the object.</summary>
    public class PlacedObjectPanelListUnit : MonoBehaviour
    {
        [SerializeField]
        private Toggle toggle;

        [SerializeField]
        private Text nameText;

        private PlacedObjectInfo info;

        public void SetInfo(PlacedObjectInfo info, Action<PlacedObjectPanelListUnit> onFocused)
        {
            this.info = info;
            nameText.text = info.objectName;
            toggle.onValueChanged.AddListener(_ =>
            {
                // Keeps a press on an already focused row from turning it off, and the panel then
                // sets every row's state itself.
                toggle.SetIsOnWithoutNotify(true);
                onFocused(this);
            });
        }

        public PlacedObjectInfo GetInfo()
        {
            return info;
        }

        public void SetFocused(bool focused)
        {
            toggle.SetIsOnWithoutNotify(focused);
        }
    }
}
