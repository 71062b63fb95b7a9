namespace VRMeeting.Commands
{
    /// <summary>
    /// An action bound to a controller button, for the hand (or either hand) whose button triggers it.
    /// </summary>
    public abstract class Command
    {
        public enum TriggerHand
        {
            Left,
            Right,
            Either
        }

        public TriggerHand CurrentTriggerHand { get; set; }

        public abstract void Execute();
    }
}
