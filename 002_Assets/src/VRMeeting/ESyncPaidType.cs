namespace VRMeeting
{
    /// <summary>The plans a user's account may have; Free and Personal lack the meeting features of the paid plans.</summary>
    public enum ESyncPaidType
    {
        Free,
        Personal,
        Business
    }
}
