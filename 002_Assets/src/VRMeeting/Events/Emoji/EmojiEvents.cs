namespace VRMeeting.Events.Emoji
{
    public class CreateEmojiOptionMenuEvent
    {
        public CreateEmojiOptionMenuEvent() { }
    }

    /// <summary>The user sent an emoji.</summary>
    public class CreateEmojiEvent
    {
    }
}
