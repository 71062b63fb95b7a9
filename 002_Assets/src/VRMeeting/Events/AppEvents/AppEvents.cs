using VRMeeting.SessionState;

namespace VRMeeting.Events.AppEvents
{
    /// <summary>Why the user is about to leave the room.</summary>
    public class LeaveRoomCauseEvent
    {
        public enum LeaveRoomCause
        {
            LeaveButton,
            Unknown,
            BeKicked,
            CloseApp,
            Disconnect,
            VoiceDisconnect,
            NeedReLogin,
            OwnerLeft,
            OwnerDisconnect,
            SuspendTimeOut,
            Portal,
            Visit,
            BeInvited,
            SignOut
        }

        public readonly LeaveRoomCause cause;

        public LeaveRoomCauseEvent(LeaveRoomCause cause)
        {
            this.cause = cause;
        }
    }

    /// <summary>Move the app to another state.</summary>
    public class StateToChangeEvent
    {
        public readonly int stateToTransit;

        public StateToChangeEvent(States state)
        {
            stateToTransit = (int)state;
        }
    }

    /// <summary>The app left a state (an AppState value).</summary>
    public class ExitedAppStateEvent
    {
        public readonly int stateJustExited;

        public ExitedAppStateEvent(int stateJustExited)
        {
            this.stateJustExited = stateJustExited;
        }
    }

    /// <summary>The app gained or lost the input focus.</summary>
    public class InputFocusChangedEvent
    {
    }
}
