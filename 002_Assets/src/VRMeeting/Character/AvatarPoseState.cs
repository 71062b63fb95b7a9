namespace VRMeeting.Character
{
    /// <summary>The pose the user's avatar holds.</summary>
    public enum AvatarPoseState
    {
        Free
    }
}
