/*
 * Event classes that each carry a single model GameObject, set once in the constructor: a request
 * to open that model's transform menu, and notices that the model's context menu opened or closed.
 */
using UnityEngine;

namespace VRMeeting.Events.ContextMenu
{
    public class OpenModelTransformMenuEvent
    {
        public readonly GameObject model;

        public OpenModelTransformMenuEvent(GameObject model)
        {
            this.model = model;
        }
    }

    public class ModelContextMenuOpenedEvent
    {
        public readonly GameObject model;

        public ModelContextMenuOpenedEvent(GameObject model)
        {
            this.model = model;
        }
    }

    public class ModelContextMenuClosedEvent
    {
        public readonly GameObject model;

        public ModelContextMenuClosedEvent(GameObject model)
        {
            this.model = model;
        }
    }
}
