namespace CommonComponent
{
    /// <summary>Android's audio routing (a device stand-in here): its mode, the speaker, and the headset the device reports.</summary>
    public class FocusNativeAudioManager
    {
        public enum AudioMode
        {
            ModeNormal = 0,
            ModeInCommunication = 3
        }

        private AudioMode mode = AudioMode.ModeNormal;
        private bool isSwitchAudioModeLogicActive;
        private bool isSpeakerOn = true;

        public AudioMode GetMode() => mode;

        /// <summary>The mode changes only while its switching logic is active.</summary>
        public void SetSwitchAudioModeLogicActive(bool isActive) => isSwitchAudioModeLogicActive = isActive;

        public void SetMode(AudioMode newMode)
        {
            if (isSwitchAudioModeLogicActive)
            {
                mode = newMode;
            }
        }

        public bool IsSpeakerOn() => isSpeakerOn;

        public void SetSpeakerOn(bool isOn) => isSpeakerOn = isOn;

        public bool IsHeadsetOn() => false;

        public bool IsHeadsetHasMic() => false;
    }
}
