/*
 * Carries the model GameObject whose context menu a receiver should toggle.
 */
using UnityEngine;

namespace VRMeeting.Events.ContextMenu
{
    public class ToggleModelContextMenuEvent
    {
        public readonly GameObject model;

        public ToggleModelContextMenuEvent(GameObject model)
        {
            this.model = model;
        }
    }
}
