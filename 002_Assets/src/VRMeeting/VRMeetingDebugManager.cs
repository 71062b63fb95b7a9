using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Debug settings of the app: RTSP instead of HLS streaming, and the players' debug panels.
    /// </summary>
    public class VRMeetingDebugManager : MonoBehaviour
    {
        public static VRMeetingDebugManager instance;

        [SerializeField]
        private bool useRtspStreaming;

        [SerializeField]
        private bool showDebugInformation;

        public bool UseRtspStreaming
        {
            get { return useRtspStreaming; }
            set { useRtspStreaming = value; }
        }

        public bool ShowDebugInformation
        {
            get { return showDebugInformation; }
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
