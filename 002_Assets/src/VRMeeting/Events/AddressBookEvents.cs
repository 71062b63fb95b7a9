using FriendGraph;

namespace VRMeeting.Events
{
    /// <summary>The signed-in user read a chat's notes up to this note.</summary>
    public class AddressbookReadNoteCompleteEvent
    {
        public readonly string chatIri;
        public readonly INote note;
        public readonly long requestTime;

        public AddressbookReadNoteCompleteEvent(string chatIri, INote note, long requestTime)
        {
            this.chatIri = chatIri;
            this.note = note;
            this.requestTime = requestTime;
        }
    }

    /// <summary>Open (or close) the private-talk menu with a user.</summary>
    public class PrivateTalkMenuEvent
    {
        public readonly string userId;
        public readonly bool isOpen;

        public PrivateTalkMenuEvent(string userId, bool isOpen)
        {
            this.userId = userId;
            this.isOpen = isOpen;
        }
    }

    /// <summary>A private talk with a user started.</summary>
    public class PrivateTalkStartEvent
    {
    }

    /// <summary>A private talk with a user ended.</summary>
    public class PrivateTalkStopEvent
    {
        public readonly string userId;

        public PrivateTalkStopEvent(string userId)
        {
            this.userId = userId;
        }
    }
}
