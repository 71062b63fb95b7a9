/*
 * Counts down by frame time on each UpdateTimer call and stops at zero; IsTimerRunning is true
 * while time remains.
 */
using UnityEngine;

namespace CommonComponent
{
    /// <summary>A countdown run by its owner's Update.</summary>
    public class CountdownTimer
    {
        private float timeRemaining;

        public bool IsTimerRunning()
        {
            return timeRemaining > 0f;
        }

        public void UpdateTimer()
        {
            timeRemaining = Mathf.Max(0f, timeRemaining - Time.deltaTime);
        }
    }
}
