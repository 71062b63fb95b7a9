using System;

namespace VRMeeting.Altatro.DynamicSession
{
    /// <summary>
    /// What the user entered to join a dynamic session: its ID and its code.
    /// </summary>
    [Serializable]
    public class ValidateSessionIdAndCodeInputModel
    {
        public string sessionId;

        public string sessionCode;
    }
}
