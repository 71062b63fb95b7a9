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
    }
}
