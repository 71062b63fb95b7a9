namespace VRMeeting
{
    /// <summary>The device the viewer-mode (2D) UI runs on.</summary>
    public enum ViewerModeUiPlatform
    {
        PC,
        MobilePhone
    }
}
