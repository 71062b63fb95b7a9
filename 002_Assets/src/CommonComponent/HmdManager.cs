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

        /// <summary>The eye camera whose view menus are placed in (the first eye).</summary>
        public GameObject CameraEyeObj
        {
            get { return cameraEyeObjs[0]; }
        }

        /// <summary>True while a spectator camera, not the headset, gives the desktop view.</summary>
        public bool IsSpectatorViewActive { get; set; }
    }
}
