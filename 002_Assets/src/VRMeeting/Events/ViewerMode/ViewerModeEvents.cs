using System;

namespace VRMeeting.Events.ViewerMode
{
    /// <summary>The viewer's common web page opens at the URL (or closes); onClosed hears when the user closes it.</summary>
    public class ViewerModeCommonWebActiveEvent
    {
        public readonly bool isActive;
        public readonly string url;
        public readonly Action onClosed;

        public ViewerModeCommonWebActiveEvent(bool isActive, string url, Action onClosed)
        {
            this.isActive = isActive;
            this.url = url;
            this.onClosed = onClosed;
        }
    }
}
