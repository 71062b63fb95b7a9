using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// The meeting's voice chat: whether the local player's microphone is muted.
    /// </summary>
    public class VRMeetingVoiceChatManager : MonoBehaviour
    {
        public static VRMeetingVoiceChatManager instance;

        private bool isLocalPlayerMute;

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

        public void MuteLocalPlayer(bool isMute)
        {
            Debug.Log("[VRMeetingVoiceChatManager][MuteLocalPlayer] " + isMute);
            isLocalPlayerMute = isMute;
        }

        public bool IsLocalPlayerMute()
        {
            return isLocalPlayerMute;
        }
    }
}
