namespace VRMeeting.Events.NORVATEC
{
    /// <summary>A web page window's page title changed (for the mirrors of that window: its menu's instance ID).</summary>
    public class NORVATECWebPageTitleChangeInformMirrorEvent
    {
        public readonly int menuInstanceId;
        public readonly string title;

        public NORVATECWebPageTitleChangeInformMirrorEvent(int menuInstanceId, string title)
        {
            this.menuInstanceId = menuInstanceId;
            this.title = title;
        }
    }
}
