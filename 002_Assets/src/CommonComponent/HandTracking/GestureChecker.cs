namespace CommonComponent.HandTracking
{
    /// <summary>
    /// Watches the tracked hands for one gesture, on the given hand and with the palm turned the given way,
    /// and hands the time it is held to its command.
    /// </summary>
    public class GestureChecker
    {
        public enum HandMode
        {
            Left,
            Right,
            Either
        }

        public enum HandOrientation
        {
            Inward,
            Outward
        }

        private readonly GestureType gestureType;

        private readonly HandMode handMode;

        private readonly HandOrientation handOrientation;

        private readonly TimerGestureCommand command;

        public GestureChecker(GestureType gestureType, HandMode handMode, HandOrientation handOrientation, TimerGestureCommand command)
        {
            this.gestureType = gestureType;
            this.handMode = handMode;
            this.handOrientation = handOrientation;
            this.command = command;
        }

        /// <summary>Called each frame with what each hand holds now.</summary>
        public void Check(GestureType leftGesture, HandOrientation leftOrientation, GestureType rightGesture, HandOrientation rightOrientation, float deltaSeconds)
        {
            bool left = handMode != HandMode.Right && leftGesture == gestureType && leftOrientation == handOrientation;
            bool right = handMode != HandMode.Left && rightGesture == gestureType && rightOrientation == handOrientation;
            if (left || right)
            {
                command.OnGestureHeld(deltaSeconds);
            }
            else
            {
                command.OnGestureReleased();
            }
        }
    }
}
