/*
 * Event classes that each target one GameObject's 3D gizmo on behalf of a named modelControlOwner:
 * turning world-space mode on or off, turning snapping on or off, and resetting the model's
 * position, rotation and scale in any mix. All fields are readonly and set once by the
 * constructors, which take the target as targetObj and store it as targetObject.
 */
using UnityEngine;

namespace VRMeeting.Events.Gizmo3D
{
    public class SetWorldSpaceModeEvent
    {
        public readonly string modelControlOwner;
        public readonly GameObject targetObject;
        public readonly bool useWorldSpace;

        public SetWorldSpaceModeEvent(string modelControlOwner, GameObject targetObj, bool useWorldSpace)
        {
            this.modelControlOwner = modelControlOwner;
            targetObject = targetObj;
            this.useWorldSpace = useWorldSpace;
        }
    }

    public class SetSnapEnabledEvent
    {
        public readonly string modelControlOwner;
        public readonly GameObject targetObject;
        public readonly bool snapEnabled;

        public SetSnapEnabledEvent(string modelControlOwner, GameObject targetObj, bool snapEnabled)
        {
            this.modelControlOwner = modelControlOwner;
            targetObject = targetObj;
            this.snapEnabled = snapEnabled;
        }
    }

    public class ResetModelEvent
    {
        public readonly string modelControlOwner;
        public readonly GameObject targetObject;
        /// <summary>
        /// The three reset flags are independent; nothing here requires one to be true, so an
        /// all-false event names nothing to reset.
        /// </summary>
        public readonly bool resetPosition;
        public readonly bool resetRotation;
        public readonly bool resetScale;

        public ResetModelEvent(string modelControlOwner, GameObject targetObj, bool resetPosition, bool resetRotation, bool resetScale)
        {
            this.modelControlOwner = modelControlOwner;
            targetObject = targetObj;
            this.resetPosition = resetPosition;
            this.resetRotation = resetRotation;
            this.resetScale = resetScale;
        }
    }
}
