/*
 * Two empty requests: teleport the user into a seat, or out of it.
 */
namespace VRMeeting.Events.TableEvents
{
    public class RequestTeleportEnterSeatEvent
    {
        public RequestTeleportEnterSeatEvent() { }
    }

    public class RequestTeleportExitSeatEvent
    {
        public RequestTeleportExitSeatEvent() { }
    }
}
