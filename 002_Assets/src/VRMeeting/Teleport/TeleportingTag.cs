/*
 * Teleport target tags; Valid is 0, so default values count as valid.
 */
namespace VRMeeting.Teleport
{
    public enum TeleportingTag
    {
        Valid,
        Invalid
    }
}
