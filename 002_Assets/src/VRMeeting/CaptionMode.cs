namespace VRMeeting
{
    /// <summary>How captions are made: speech-to-text captions, or the AI caption (XCAI, in beta).</summary>
    public enum CaptionMode
    {
        CAPTION,
        AI_CAPTION
    }
}
