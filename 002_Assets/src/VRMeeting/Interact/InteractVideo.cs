/*
 * Plays its video player on React(true) and stops it on React(false). Unity's VideoPlayer.Stop
 * resets the time to zero, so the next play starts from the beginning.
 */
using UnityEngine;
using UnityEngine.Video;

namespace VRMeeting.Interact
{
    public class InteractVideo : InteractReactionBase
    {
        [SerializeField] private VideoPlayer videoPlayer;

        public void SetupSource(VideoPlayer player)
        {
            videoPlayer = player;
        }

        public override void React(bool execute)
        {
            Debug.Log("[InteractVideo][React] " + id + ": " + execute);
            if (execute)
            {
                videoPlayer.Play();
            }
            else
            {
                videoPlayer.Stop();
            }
        }
    }
}
