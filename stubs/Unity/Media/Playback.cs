// Stand-in for UnityEngine.Video.VideoPlayer and UnityEngine.Animator: they keep what they play; nothing is decoded or animated.
namespace UnityEngine.Video
{
    public sealed partial class VideoPlayer : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        internal string m_State;

        public void Play(string stateName) => m_State = stateName;

        /// <summary>A trigger starts no transition: there are no animation states to go to.</summary>
        public void SetTrigger(string name)
        {
        }
    }
}
