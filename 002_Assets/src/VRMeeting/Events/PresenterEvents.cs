namespace VRMeeting.Events
{
    public class StopAllMySharingEvent
    {
        public readonly bool immediately;

        public StopAllMySharingEvent(bool immediately)
        {
            this.immediately = immediately;
        }
    }
}
