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

        public VRControllerRenderModelType GetRenderModelType()
        {
            return renderModelType;
        }
    }
}
