namespace VRMeeting.Users
{
    /// <summary>How the user's controllers are tracked: rotation only, or rotation and position.</summary>
    public enum UserDeviceTrackingMethod
    {
        Track3Dof,
        Track6Dof
    }
}
