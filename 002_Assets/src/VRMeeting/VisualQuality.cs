namespace VRMeeting
{
    /// <summary>The visual quality levels of the settings (textures are compressed and sized by it).</summary>
    public enum VisualQuality
    {
        Low,
        Mid,
        High
    }
}
