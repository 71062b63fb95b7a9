using System;

namespace VRMeeting.Altatro.DynamicSession
{
    /// <summary>
    /// The web service's dynamic-session requests; each runs on the data manager and calls back with the answer's text.
    /// </summary>
    public class VrMeetingWebServiceHelperForTalratixDynamicSession : VrMeetingWebServiceHelper
    {
        /// <summary>Answers "invalid" (quoted), or the session (DynamicSessionData) whose ID and code these are.</summary>
        public void ValidateSessionIdAndCodeRequest(ValidateSessionIdAndCodeInputModel input, Action<string> onComplete, Action<string> onFailed)
        {
            VRMeetingDataManager.instance.StartCoroutine(SendJsonRequest("talratix/dynamicsession/validate_id_and_code", input, onComplete, onFailed));
        }

        /// <summary>Answers the sessions (DynamicSessionDataArray) of the room token that overlap the period.</summary>
        public void RetrieveDynamicSessionTimePeriodRequest(RetrieveDynamicSessionTimePreiodInputModel input, Action<string> onComplete, Action<string> onFailed)
        {
            VRMeetingDataManager.instance.StartCoroutine(SendJsonRequest("talratix/dynamicsession/retrieve_time_period", input, onComplete, onFailed));
        }

        /// <summary>Answers the accounts invited to the session (RetrieveValidateUserOfDynamicSessionResponseModel).</summary>
        public void RetrieveValidateUserOfDynamicSessionRequest(RetrieveValidateUserOfDynamicSessionInputModel input, Action<string> onComplete, Action<string> onFailed)
        {
            VRMeetingDataManager.instance.StartCoroutine(SendJsonRequest("talratix/dynamicsession/retrieve_validate_user", input, onComplete, onFailed));
        }

        /// <summary>Answers "valid" (quoted) when the signed-in user is invited to the session, else "invalid".</summary>
        public void RetrieveUserValidationOfDynamicSessionRequest(RetrieveUserValidationStatusInputModel input, Action<string> onComplete, Action<string> onFailed)
        {
            input.accountId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            VRMeetingDataManager.instance.StartCoroutine(SendJsonRequest("talratix/dynamicsession/retrieve_user_validation", input, onComplete, onFailed));
        }
    }
}
