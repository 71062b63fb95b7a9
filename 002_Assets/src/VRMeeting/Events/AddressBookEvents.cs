using FriendGraph;

namespace VRMeeting.Events
{
    /// <summary>The user read a chat up to the note (the read mark is kept by FriendGraph).</summary>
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
}
