/*
 * Defines local microphone events. Mute and unmute each carry an int requester, setup carries a
 * device name string, and a parameterless event asks for the mic clip to be retrieved.
 */
namespace VRMeeting.Events.LocalMic
{
    public class InformToRetrieveMicClipEvent
    {
        public InformToRetrieveMicClipEvent() { }
    }

    public class LocalMicMuteEvent
    {
        public readonly int requester;

        public LocalMicMuteEvent(int requester)
        {
            this.requester = requester;
        }
    }

    public class LocalMicSetupEvent
    {
        public readonly string devName;

        public LocalMicSetupEvent(string devName)
        {
            this.devName = devName;
        }
    }

    public class LocalMicUnmuteEvent
    {
        public readonly int requester;

        public LocalMicUnmuteEvent(int requester)
        {
            this.requester = requester;
        }
    }
}
