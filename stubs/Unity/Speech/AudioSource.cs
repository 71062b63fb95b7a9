// Stand-in for UnityEngine.AudioSource: a component that keeps what it was asked to play and how (nothing is heard).
using UnityEngine.Audio;

namespace UnityEngine
{
    public partial class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public bool mute { get; set; }

        public bool loop { get; set; }

        public float spatialBlend { get; set; }

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }
}
