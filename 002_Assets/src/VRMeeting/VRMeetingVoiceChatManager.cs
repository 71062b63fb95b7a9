using CommonComponent;
using Photon.Voice;
using Photon.Voice.PUN;
using UnityEngine;
using VRMeeting.Events.LocalMic;
using VRMeeting.Multiplayer;

namespace VRMeeting
{
    /// <summary>
    /// The meeting's voice chat (VoiceChatManager over Photon Voice): the local player is the signed-in user, a mute is
    /// shared with the room, and the recorded voice also feeds the live captions (a post-processor of the recorder).
    /// The voice chat's voice detection tells when the local player starts and stops speaking (LocalPlayerSpeakingEvent).
    /// </summary>
    public class VRMeetingVoiceChatManager : VoiceChatManager, IProcessor<float>
    {
        public static new VRMeetingVoiceChatManager instance;

        private void Awake()
        {
            instance = this;
        }

        protected override void Start()
        {
            base.Start();
            PunVoiceClient.Instance.PrimaryRecorder.AddPostProcessor(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (instance == this)
            {
                instance = null;
            }
        }

        protected override string GetLocalPlayerId()
        {
            return VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
        }

        protected override void OnLocalPlayerMute(bool isMute)
        {
            Debug.Log("[VRMeetingVoiceChatManager][OnLocalPlayerMute] " + isMute);
            NetworkManager.instance.SetPlayerInfo(VRMeetingMultiplayerManager.instance.GetLocalPlayerInfo());
        }

        protected override void OnLocalPlayerStartedSpeaking()
        {
            EventBus.TriggerEvent(new LocalPlayerSpeakingEvent(true));
        }

        protected override void OnLocalPlayerStoppedSpeaking()
        {
            EventBus.TriggerEvent(new LocalPlayerSpeakingEvent(false));
        }

        /// <summary>Each recorded frame of the microphone goes to the live captions as well.</summary>
        public float[] Process(float[] buf)
        {
            CaptionManager.instance.WriteAudioFromVoiceProcessor(buf);
            return buf;
        }

        public void Dispose()
        {
        }
    }
}
