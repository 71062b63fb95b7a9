namespace VRMeeting.Events.AppEvents
{
    /// <summary>The app left a state (an AppState value).</summary>
    public class ExitedAppStateEvent
    {
        public readonly int stateJustExited;

        public ExitedAppStateEvent(int stateJustExited)
        {
            this.stateJustExited = stateJustExited;
        }
    }
}
