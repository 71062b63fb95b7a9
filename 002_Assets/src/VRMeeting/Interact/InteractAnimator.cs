using UnityEngine;

namespace VRMeeting.Interact
{
    /// <summary>Plays the author's animator state and returns it to its default state (a stop reaction names no play state and keeps it).</summary>
    public class InteractAnimator : InteractReactionBase
    {
        [SerializeField] private Animator animator;
        [SerializeField] private string stateDefault;
        [SerializeField] private string statePlay;

        public void SetupSource(Animator theAnimator, string defaultState, string playState)
        {
            animator = theAnimator;
            stateDefault = defaultState;
            if (!string.IsNullOrEmpty(playState))
            {
                statePlay = playState;
            }
        }

        public override void React(bool execute)
        {
            Debug.Log("[InteractAnimator][React] " + id + ": " + execute);
            animator.Play(execute ? statePlay : stateDefault);
        }
    }
}
