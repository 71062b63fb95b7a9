/*
 * User presence states; Online is 0, the default, and Offline is last.
 */
namespace VRMeeting.Users
{
    public enum UserStatus
    {
        Online,
        Busy,
        BeRightBack,
        DoNotDisturb,
        Offline
    }
}
