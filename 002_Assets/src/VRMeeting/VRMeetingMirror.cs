using VRAvatar;

namespace VRMeeting
{
    /// <summary>
    /// On a mirror's or spectator's camera: while enabled, the avatars render their full bodies to it.
    /// </summary>
    public class VRMeetingMirror : VRAvatarRenderingFullBodyObject
    {
    }
}
