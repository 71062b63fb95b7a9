using UnityEngine;
using UnityEngine.Audio;

namespace VRMeeting
{
    /// <summary>The app's audio mixer: its groups by name and each group's volume (dB, the exposed parameter "NAMEVolume").</summary>
    public class VRMeetingAudioMixerManager : MonoBehaviour
    {
        public static VRMeetingAudioMixerManager instance;

        [SerializeField] private AudioMixer audioMixer;

        private void Awake()
        {
            instance = this;
        }

        public AudioMixerGroup GetMixerGroup(string groupName)
        {
            return audioMixer.FindMatchingGroups(groupName)[0];
        }

        public float GetVolume(string groupName)
        {
            audioMixer.GetFloat(groupName + "Volume", out float volume);
            return volume;
        }
    }
}
