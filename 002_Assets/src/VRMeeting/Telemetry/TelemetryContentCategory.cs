namespace VRMeeting.Telemetry
{
    /// <summary>
    /// The categories of content that usage telemetry tells apart.
    /// </summary>
    public enum TelemetryContentCategory
    {
        OtherContent,
        WebNonVideo,
        WebVideo,
        VirtualDesktop,
    }
}
