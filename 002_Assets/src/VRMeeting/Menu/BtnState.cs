/*
 * Six states; the default value, zero, is Normal.
 */
namespace VRMeeting.Menu
{
    public enum BtnState
    {
        Normal,
        Pressed,
        Clicked,
        Unclicked,
        Active,
        Disabled
    }
}
