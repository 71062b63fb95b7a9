namespace VRMeeting.UI
{
    /// <summary>
    /// A button of the Genie tablet's panels.
    /// </summary>
    public class GenieVRButton : VRMeetingButton
    {
    }
}
