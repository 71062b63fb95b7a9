/*
 * One event carrying the local user's new status value, taken from the Users namespace, to whoever
 * listens.
 */
using VRMeeting.Users;

namespace VRMeeting.Events
{
    /// <summary>The signed-in user's status changed.</summary>
    public class LocalUserStatusChangedEvent
    {
        public readonly UserStatus status;

        public LocalUserStatusChangedEvent(UserStatus status)
        {
            this.status = status;
        }
    }
}
