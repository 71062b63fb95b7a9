using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// The headset: the head object the cameras follow and the eye cameras under it.
    /// </summary>
    public class HmdManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject cameraHeadObj;

        [SerializeField]
        private GameObject[] cameraEyeObjs = new GameObject[0];

        public GameObject CameraHeadObj
        {
            get { return cameraHeadObj; }
        }

        public GameObject[] CameraEyeObjs
        {
            get { return cameraEyeObjs; }
        }

        /// <summary>True while a spectator camera, not the headset, gives the desktop view.</summary>
        public bool IsSpectatorViewActive { get; set; }
    }
}
