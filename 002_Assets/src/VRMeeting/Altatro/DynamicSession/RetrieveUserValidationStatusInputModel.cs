using System;

namespace VRMeeting.Altatro.DynamicSession
{
    /// <summary>A request whether the signed-in user is invited to a dynamic session.</summary>
    [Serializable]
    public class RetrieveUserValidationStatusInputModel
    {
        public long sessionId;
        public string accountId;
    }
}
