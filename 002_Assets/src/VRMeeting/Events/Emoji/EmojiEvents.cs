namespace VRMeeting.Events.Emoji
{
    public class CreateEmojiOptionMenuEvent
    {
        public CreateEmojiOptionMenuEvent() { }
    }
}
