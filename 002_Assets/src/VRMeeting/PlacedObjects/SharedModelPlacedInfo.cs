using CommonComponent;
using UnityEngine;
using VRMeeting.Events.PlacedObjects;

namespace VRMeeting.PlacedObjects
{
    /// <summary>A shared 3D model of the room (public: the room's members see it).</summary>
    public class SharedModelPlacedInfo : PlacedObjectInfo, ITargetGameObjectRef
    {
        public GameObject targetGameObject { get; private set; }

        public SharedModelPlacedInfo(string objectName, GameObject targetGameObject) : base(objectName, true)
        {
            this.targetGameObject = targetGameObject;
        }

        public override void EmitRemoveEvent()
        {
            EventBus.TriggerEvent(new RemoveSharedModelEvent(targetGameObject));
        }
    }
}
