using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// The debug tools' settings and prefabs: the screen capturer's and spectator camera's cameras and the marker
    /// shown where another player's spectator camera is.
    /// </summary>
    public class VRMeetingDebugManager : MonoBehaviour
    {
        public static VRMeetingDebugManager instance;

        [SerializeField]
        private GameObject screenCaptureCameraPrefab;

        [SerializeField]
        private GameObject spectatorCameraPrefab;

        [SerializeField]
        private GameObject spectatorCameraVisualizationPrefab;

        public GameObject ScreenCaptureCameraPrefab
        {
            get { return screenCaptureCameraPrefab; }
        }

        public GameObject SpectatorCameraPrefab
        {
            get { return spectatorCameraPrefab; }
        }

        public GameObject SpectatorCameraVisualizationPrefab
        {
            get { return spectatorCameraVisualizationPrefab; }
        }

        private void Awake()
        {
            instance = this;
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
