using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// Keeps its target where it was set relative to the camera rig, so that it moves along when the rig moves.
    /// </summary>
    public class CameraRigTracker : MonoBehaviour
    {
        [SerializeField]
        private Transform target;

        private Vector3 offsetFromRig;

        public void SetWorldPosition(Vector3 position)
        {
            offsetFromRig = position - VRSystem.instance.CameraRigRoot.transform.position;
            target.position = position;
        }

        private void LateUpdate()
        {
            target.position = VRSystem.instance.CameraRigRoot.transform.position + offsetFromRig;
        }
    }
}
