using System;

namespace VRMeeting.Altatro.DynamicSession
{
    /// <summary>An account invited to a dynamic session.</summary>
    [Serializable]
    public class RetrieveValidateUserOfDynamicSessionResponseValidAccountData
    {
        public string accountId;
    }
}
