using System;

namespace VRMeeting.Altatro.DynamicSession
{
    /// <summary>The accounts invited to a dynamic session.</summary>
    [Serializable]
    public class RetrieveValidateUserOfDynamicSessionResponseModel
    {
        public RetrieveValidateUserOfDynamicSessionResponseValidAccountData[] validAccounts;
    }
}
