using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Debug settings and tools of the app: RTSP instead of HLS streaming, the players' debug panels, the screen
    /// capturer's and spectator camera's cameras and the marker shown where another player's spectator camera is.
    /// </summary>
    public class VRMeetingDebugManager : MonoBehaviour
    {
        public static VRMeetingDebugManager instance;

        [SerializeField]
        private bool useRtspStreaming;

        [SerializeField]
        private bool showDebugInformation;

        [SerializeField]
        private GameObject screenCaptureCameraPrefab;

        [SerializeField]
        private GameObject spectatorCameraPrefab;

        [SerializeField]
        private GameObject spectatorCameraVisualizationPrefab;

        public bool UseRtspStreaming
        {
            get { return useRtspStreaming; }
            set { useRtspStreaming = value; }
        }

        public bool ShowDebugInformation
        {
            get { return showDebugInformation; }
        }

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
