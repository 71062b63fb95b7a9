using UnityEngine;

namespace VRMeeting.Events.NORVATEC
{
    /// <summary>A content window's page changed: the window and its page text ("2 / 5").</summary>
    public class NORVATECContentWindowChangePageEvent
    {
        public readonly GameObject window;
        public readonly string pageText;

        public NORVATECContentWindowChangePageEvent(GameObject window, string pageText)
        {
            this.window = window;
            this.pageText = pageText;
        }
    }
}
