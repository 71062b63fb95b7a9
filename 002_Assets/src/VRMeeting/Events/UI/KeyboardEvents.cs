/*
 * Empty signals for the keyboard being disabled or enabled, and for typing.
 */
namespace VRMeeting.Events.UI
{
    public class KeyboardDisableEvent
    {
        public KeyboardDisableEvent() { }
    }

    public class KeyboardEnableEvent
    {
        public KeyboardEnableEvent() { }
    }

    public class TypingEvent
    {
        public TypingEvent() { }
    }
}
