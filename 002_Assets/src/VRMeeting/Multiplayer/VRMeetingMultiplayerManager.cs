using UnityEngine;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// The meeting room's messages to the other players. The room itself (Photon) comes with the sharing issue; until
    /// then a message is only logged, and what others send arrives as the events their handlers raise.
    /// </summary>
    public class VRMeetingMultiplayerManager : MonoBehaviour
    {
        public static VRMeetingMultiplayerManager instance;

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

        public void SendPublicNoteMessage()
        {
            Debug.Log("[VRMeetingMultiplayerManager][SendPublicNoteMessage]");
        }

        public void SendShowSpectatorCameraMessage(Transform cameraTransform)
        {
            Debug.Log("[VRMeetingMultiplayerManager][SendShowSpectatorCameraMessage] " + cameraTransform.position + " " + cameraTransform.rotation.eulerAngles);
        }

        public void SendHideSpectatorCameraMessage()
        {
            Debug.Log("[VRMeetingMultiplayerManager][SendHideSpectatorCameraMessage]");
        }
    }
}
