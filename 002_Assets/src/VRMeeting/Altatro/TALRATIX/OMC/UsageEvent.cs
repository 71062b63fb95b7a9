namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// A usage event for the OMC metrics service: the route under priv/v1 it goes to and its JSON body.
    /// </summary>
    public class UsageEvent
    {
        public string EventApi { get; }

        public string JsonString { get; set; }

        public UsageEvent(string eventApi)
        {
            EventApi = eventApi;
        }
    }
}
