namespace VRMeeting
{
    /// <summary>The caption UI's text size.</summary>
    public enum CaptionFontSize
    {
        SMALL,
        MEDIUM,
        LARGE
    }
}
