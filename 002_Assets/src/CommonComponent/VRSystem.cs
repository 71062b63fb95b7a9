using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// The headset rig: the camera rig root, the head and eye cameras and the two controllers.
    /// Without a headset (IsNonVRMode) the same objects stand in the scene and are moved by the desktop view.
    /// </summary>
    public class VRSystem : MonoBehaviour
    {
        public static VRSystem instance;

        [SerializeField]
        private GameObject cameraRigRoot;

        [SerializeField]
        private HmdManager hmdManager;

        [SerializeField]
        private ControllerManager leftControllerManager;

        [SerializeField]
        private ControllerManager rightControllerManager;

        [SerializeField]
        private bool isNonVRMode = true;

        [SerializeField]
        private bool isCurrentDeviceSupportHandTracking;

        public GameObject CameraRigRoot
        {
            get { return cameraRigRoot; }
        }

        public HmdManager HmdManager
        {
            get { return hmdManager; }
        }

        public ControllerManager LeftControllerManager
        {
            get { return leftControllerManager; }
        }

        public ControllerManager RightControllerManager
        {
            get { return rightControllerManager; }
        }

        public bool IsNonVRMode
        {
            get { return isNonVRMode; }
        }

        public bool IsCurrentDeviceSupportHandTracking
        {
            get { return isCurrentDeviceSupportHandTracking; }
        }

        public bool HasVRDevice
        {
            get { return !isNonVRMode; }
        }

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            EventBus.TriggerEvent(new CameraRigBuiltEvent());
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
