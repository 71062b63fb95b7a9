/*
 * Orange is the only member, with value zero.
 */
namespace VRMeeting
{
    public enum LaserPenColor
    {
        Orange
    }
}
