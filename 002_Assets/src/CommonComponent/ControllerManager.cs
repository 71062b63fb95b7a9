using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// One hand's controller in the rig (its members come with the files that read them).
    /// </summary>
    public class ControllerManager : MonoBehaviour
    {
        public GameObject ControllerObj
        {
            get { return gameObject; }
        }

        /// <summary>Whether this is the hand the user points with.</summary>
        public bool isDominantHand;

        [SerializeField]
        private VRControllerRenderModelType renderModelType = VRControllerRenderModelType.Controller;

        [SerializeField]
        private ControllerTrackingType trackingType = ControllerTrackingType.Tracking6Dof;

        public VRControllerRenderModelType GetRenderModelType()
        {
            return renderModelType;
        }

        /// <summary>Whether the controller tracks rotation only (3DoF) or also position (6DoF).</summary>
        public ControllerTrackingType TrackingType()
        {
            return trackingType;
        }
    }
}
