using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// The app's error handling: in a room (or a tool that stands for one) errors are shown there rather than ending the app.
    /// </summary>
    public class VRMeetingErrorHandlingManager : MonoBehaviour
    {
        public static VRMeetingErrorHandlingManager instance;

        public bool IsInRoomErrorHandling { get; private set; }

        private void Awake()
        {
            instance = this;
        }

        public void StartInRoomErrorHandling()
        {
            IsInRoomErrorHandling = true;
        }

        public void StopInRoomErrorHandling()
        {
            IsInRoomErrorHandling = false;
        }
    }
}
