namespace VRMeeting.Events.AvatarEvents
{
    /// <summary>An avatar was made in the room (isLocal: the user's own).</summary>
    public class CreateAvatarEvent
    {
        public readonly bool isLocal;

        public CreateAvatarEvent(bool isLocal)
        {
            this.isLocal = isLocal;
        }
    }

    /// <summary>An avatar could not be made (isLocal: the user's own).</summary>
    public class LoadAvatarFailedEvent
    {
        public readonly bool isLocal;

        public LoadAvatarFailedEvent(bool isLocal)
        {
            this.isLocal = isLocal;
        }
    }

    /// <summary>The user's own avatar was made for the first time since the app started.</summary>
    public class FirstTimeCreateSelfAvatarEvent
    {
    }

    /// <summary>An avatar leaves the room.</summary>
    public class DestroyAvatarEvent
    {
        public readonly VRMeetingAvatar avatar;

        public DestroyAvatarEvent(VRMeetingAvatar avatar)
        {
            this.avatar = avatar;
        }
    }
}
