using System;

namespace CommonComponent.HandTracking
{
    /// <summary>
    /// Runs its action once the hand's gesture has been held for the given time; the gesture must be let go before it runs again.
    /// </summary>
    public class TimerGestureCommand
    {
        private readonly float holdSeconds;

        private readonly Action action;

        private float heldSeconds;

        private bool hasRun;

        public TimerGestureCommand(float holdSeconds, Action action, Hand hand)
        {
            this.holdSeconds = holdSeconds;
            this.action = action;
        }

        public void OnGestureHeld(float deltaSeconds)
        {
            heldSeconds += deltaSeconds;
            if (!hasRun && heldSeconds >= holdSeconds)
            {
                hasRun = true;
                action();
            }
        }

        public void OnGestureReleased()
        {
            heldSeconds = 0f;
            hasRun = false;
        }
    }
}
