/*
 * Three members; the default value, zero, is HandExit.
 */
namespace VRMeeting.Menu
{
    public enum BtnBounceType
    {
        HandExit,
        Callback,
        NoUnpress
    }
}
