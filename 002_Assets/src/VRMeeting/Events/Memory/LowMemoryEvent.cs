/*
 * Declares a data-free event signalling a low-memory condition.
 */
namespace VRMeeting.Events.Memory
{
    public class LowMemoryStatusEvent
    {
        public LowMemoryStatusEvent() {}
    }
}
