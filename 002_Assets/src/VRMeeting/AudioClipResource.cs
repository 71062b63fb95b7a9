using UnityEngine;

namespace VRMeeting
{
    /// <summary>A set of audio clips as an asset.</summary>
    public class AudioClipResource : ScriptableObject
    {
        public AudioClip[] clips;
    }
}
