using CommonComponent;
using UnityEngine;
using VRMeeting.Events.UI;

namespace VRMeeting
{
    /// <summary>
    /// Knows whether the app waits for a web request (WaitForRequestEvent), so that a menu opened meanwhile shows it.
    /// </summary>
    public class VRMeetingWebProtectManager : MonoBehaviour
    {
        public static VRMeetingWebProtectManager instance;

        public bool IsWaitingForRequest { get; private set; }

        private void Awake()
        {
            instance = this;
            EventBus.StartListeningEvent<WaitForRequestEvent>(OnWaitForRequest);
        }

        private void OnDestroy()
        {
            EventBus.StopListeningEvent<WaitForRequestEvent>(OnWaitForRequest);
            if (instance == this)
            {
                instance = null;
            }
        }

        private void OnWaitForRequest(WaitForRequestEvent theEvent)
        {
            IsWaitingForRequest = theEvent.startWaiting;
        }
    }
}
