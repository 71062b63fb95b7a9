/*
 * Defines minimap events for opening and closing the map, selecting a floor by index, and
 * reporting the panel's visibility along with its GameObject.
 */
using UnityEngine;

namespace VRMeeting.Events.Minimap
{
    public class CloseMinimapEvent
    {
        public CloseMinimapEvent() {
        }
    }

    public class FloorDropDownSelectedEvent
    {
        /// <summary>
        /// The floor index is stored without a bounds check.
        /// </summary>
        public readonly int FloorIndex;

        public FloorDropDownSelectedEvent(int floorIndex)
        {
            FloorIndex = floorIndex;
        }
    }

    public class MinimapPanelVisibleEvent
    {
        public readonly GameObject uiObject;
        public readonly bool isVisible;

        public MinimapPanelVisibleEvent(GameObject theObject, bool isVisible)
        {
            uiObject = theObject;
            this.isVisible = isVisible;
        }
    }

    /// <summary>
    /// The disableInteraction flag defaults to false, so the parameterless form leaves it off.
    /// </summary>
    public class OpenMinimapEvent
    {
        public readonly bool disableInteraction;

        public OpenMinimapEvent(bool disableInteraction = false)
        {
            this.disableInteraction = disableInteraction;
        }
    }
}
