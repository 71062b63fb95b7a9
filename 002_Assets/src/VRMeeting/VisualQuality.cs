namespace VRMeeting
{
    /// <summary>The viewer's visual quality levels.</summary>
    public enum VisualQuality
    {
        Low,
        Mid,
        High
    }
}
