namespace VRMeeting.Events.BusinessCommunity
{
    /// <summary>The signed-in user's business-community data (name, iri, settings) changed.</summary>
    public class BusinessCommunityCurrentUserDataChanged
    {
    }
}
