/*
 * The three states a big screen can be in: idle, sharing, waiting.
 */
namespace VRMeeting.Events.RoomControl
{
    public enum BigScreenState
    {
        Idle,
        Sharing,
        Waiting
    }
}
