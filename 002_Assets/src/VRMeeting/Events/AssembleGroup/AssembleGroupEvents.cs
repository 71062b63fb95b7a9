/*
 * Holds a single event class with no data; its type alone is the message.
 */
namespace VRMeeting.Events.AssembleGroup
{
    public class OpenOrCloseAssembleGroupPanelEvent
    {
        public OpenOrCloseAssembleGroupPanelEvent() { }
    }
}
