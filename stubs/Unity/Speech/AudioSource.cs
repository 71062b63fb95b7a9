// Stand-in for UnityEngine.AudioSource: a component that keeps whether it plays (nothing is heard).
namespace UnityEngine
{
    public partial class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }
}
