using System;

namespace VRMeeting.Altatro.DynamicSession
{
    /// <summary>A request for the accounts invited to a dynamic session.</summary>
    [Serializable]
    public class RetrieveValidateUserOfDynamicSessionInputModel
    {
        public long sessionId;
    }
}
