using UnityEngine;

namespace VRMeeting
{
    /// <summary>An object's sound: the clips it plays.</summary>
    public class VRMeetingAudioComponent : MonoBehaviour
    {
        [SerializeField] private AudioClipResource audioClipResource;

        public AudioClipResource AudioClipResource => audioClipResource;
    }
}
