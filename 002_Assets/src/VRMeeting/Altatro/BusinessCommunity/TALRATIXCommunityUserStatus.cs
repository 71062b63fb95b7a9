namespace VRMeeting.Altatro.BusinessCommunity
{
    /// <summary>
    /// A user's status in the business community (the FriendGraph user status).
    /// </summary>
    public class TALRATIXCommunityUserStatus : FriendGraph.Model.UserStatus
    {
    }
}
