namespace VRMeeting.ScreenCapture
{
    /// <summary>How a capture was taken: through the tablet's camera, or facing the user (mirrored).</summary>
    public enum ScreenCaptureMode
    {
        NormalMode,
        SelfieMode
    }
}
