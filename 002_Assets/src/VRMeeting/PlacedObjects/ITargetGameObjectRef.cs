using UnityEngine;

namespace VRMeeting.PlacedObjects
{
    /// <summary>A placed object's info that names the object in the scene.</summary>
    public interface ITargetGameObjectRef
    {
        GameObject targetGameObject { get; }
    }
}
