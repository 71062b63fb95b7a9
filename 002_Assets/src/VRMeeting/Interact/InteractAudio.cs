/*
 * Plays its audio source on React(true) and stops it on React(false). The source comes from
 * SetupSource or the inspector and must be set before React runs.
 */
using UnityEngine;

namespace VRMeeting.Interact
{
    public class InteractAudio : InteractReactionBase
    {
        [SerializeField] private AudioSource audioSource;

        public void SetupSource(AudioSource source)
        {
            audioSource = source;
        }

        public override void React(bool execute)
        {
            Debug.Log("[InteractAudio][React] " + id + ": " + execute);
            if (execute)
            {
                audioSource.Play();
            }
            else
            {
                audioSource.Stop();
            }
        }
    }
}
