namespace VRMeeting.Altatro.TALRATIX.Events
{
    /// <summary>A TALRATIX session (a meeting, a private talk) was created, or failed to be.</summary>
    public class TalratixCreateSessionCompleteNotificationEvent
    {
        public readonly string sessionType;
        public readonly bool isSuccess;

        public TalratixCreateSessionCompleteNotificationEvent(string sessionType, bool isSuccess)
        {
            this.sessionType = sessionType;
            this.isSuccess = isSuccess;
        }
    }
}
