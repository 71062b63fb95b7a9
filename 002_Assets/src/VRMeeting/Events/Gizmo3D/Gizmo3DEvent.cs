/*
 * Defines gizmo and model-manipulation event payloads whose fields are readonly and set by their
 * constructors. The hand events identify the acting hand. The scale, hide and auto-rotate events
 * each pair one target GameObject with a modelControlOwner string, so a receiver gets both the
 * object and the owner that issued the change.
 */
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.Gizmo3D
{
    public class EndDragGizmoHandleEvent
    {
        public readonly Hand handId;

        public EndDragGizmoHandleEvent(Hand handId)
        {
            this.handId = handId;
        }
    }

    public class Gizmo3DOpenInteractionMenuEvent
    {
        public Gizmo3DOpenInteractionMenuEvent() { }
    }

    public class HandCloseGizmoEvent
    {
        public readonly Hand handId;

        public HandCloseGizmoEvent(Hand handId)
        {
            this.handId = handId;
        }
    }

    public class HandLeaveGizmoEvent
    {
        public readonly Hand handId;

        public HandLeaveGizmoEvent(Hand handId)
        {
            this.handId = handId;
        }
    }

    /// <summary>
    /// Unlike ScaleModelEvent, carries no owner string, only the model and its scale.
    /// </summary>
    public class ModelScaleChangedEvent
    {
        public readonly GameObject model;
        public readonly float scale = 1f;

        public ModelScaleChangedEvent(GameObject model, float scale)
        {
            this.model = model;
            this.scale = scale;
        }
    }

    public class ScaleModelEvent
    {
        public readonly string  modelControlOwner;
        public readonly GameObject targetObject;
        /// <summary>
        /// Stored as given with no clamping, so a zero or negative scale reaches the receiver
        /// unchanged.
        /// </summary>
        public readonly float scale = 1f;

        public ScaleModelEvent(string modelControlOwner, GameObject targetObj, float scale)
        {
            this.modelControlOwner = modelControlOwner;
            targetObject = targetObj;
            this.scale = scale;
        }
    }

    /// <summary>
    /// Targets a single object per event, and the hidden flag is passed straight through in either
    /// direction.
    /// </summary>
    public class SetGizmoHiddenEvent
    {
        public readonly string modelControlOwner;
        public readonly GameObject targetObject;
        public readonly bool hidden;

        public SetGizmoHiddenEvent(string modelControlOwner, GameObject targetObj, bool hidden)
        {
            this.modelControlOwner = modelControlOwner;
            targetObject = targetObj;
            this.hidden = hidden;
        }
    }

    /// <summary>
    /// Has the same owner-plus-target shape as the hide and scale events, with a bool switching
    /// rotation on or off.
    /// </summary>
    public class SetModelAutoRotateEvent
    {
        public readonly string modelControlOwner;
        public readonly GameObject targetObject;
        public readonly bool autoRotate;

        public SetModelAutoRotateEvent(string modelControlOwner, GameObject targetObj, bool autoRotate)
        {
            this.modelControlOwner = modelControlOwner;
            targetObject = targetObj;
            this.autoRotate = autoRotate;
        }
    }
}
