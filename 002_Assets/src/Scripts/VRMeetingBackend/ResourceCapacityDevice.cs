/*
 * Tracks two kinds of published content, video or slide windows and web or desktop windows, and
 * keeps one repeating coroutine alive for each kind while that kind has at least one published
 * window. The window-count handler reads the counts from
 * VRMeetingNORVATECContentWindowNumManager.Instance. It starts a kind's consumption when the count
 * rises above zero and stops it when the count falls to zero. Starting logs a start message and
 * launches a loop that logs an update every five real-time seconds. Stopping halts that loop,
 * clears its handle and logs a stop message. The coroutine fields double as the per-kind on/off
 * flags, so they must be nulled whenever a loop stops.
 */
using CommonComponent;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Events.Common;
using VRMeeting.Events.NORVATEC;
using VRMeeting.Events.NORVATEC.UI;

namespace VRMeeting {
    public class ResourceCapacityDevice : MonoBehaviour {
        // Seconds between update requests to the consume API
        private const int periodSendUpdatePublish = 5;
     
        /// <summary>
        /// Handle of the running video/slide update loop, also used as that kind's on/off flag:
        /// null means not consuming, so the window-count handler starts only when it is null and
        /// stops only when it is not.
        /// </summary>
        IEnumerator updatePublishVideoPptToServerCoroutine;
        /// <summary>
        /// Same role for web and desktop windows, kept separate so the two kinds switch
        /// independently.
        /// </summary>
        IEnumerator updatePublishWebDesktopToServerCoroutine;

        int prevPublishedVideoPptNum = 0;
        int prevPublishedWebDesktopNum = 0;

        Dictionary<string, long> publishingVideoPptData = new Dictionary<string, long>();
        Dictionary<string, long> publishingWebDesktopData = new Dictionary<string, long>();

        private void OnEnable() {
        }

        private void OnDisable() {
        }

        /// <summary>
        /// Retrieve capacity and current usage of each items from server
        /// </summary>
        public void RetrieveCapacityAndCurrentUsage() {
            Debug.Log($"[VRMeetingTALRATIXResourceCapacityManager][RetrieveCapacityAndCurrentUsage]");
        }

        /// <summary>
        /// Stops both kinds, and each stop helper sends its stop message only if its loop was
        /// running, so a second call sends nothing. The tracking dictionaries are then replaced by
        /// new empty ones, not cleared in place.
        /// </summary>
        public void StopConsumeAll() {
            Debug.Log($"[VRMeetingTALRATIXResourceCapacityManager][StopConsumeAll]");
            StopConsumeVideoPptUsage();
            StopConsumeWebDesktopUsage();

            publishingVideoPptData = new Dictionary<string, long>();
            publishingWebDesktopData = new Dictionary<string, long>();
        }

        void OnNORVATECContentWindowNumChanged(NORVATECContentWindowNumChangedEvent inEvent) {
            Debug.Log($"[VRMeetingTALRATIXResourceCapacityManager][OnNORVATECContentWindowNumChanged]");
            // Video and slide windows count as one kind. For example, 2 slide windows and 0 video
            // windows give 2 > 0, so consumption starts; only 0 + 0 stops it. Because of the null
            // checks, repeated events with unchanged counts neither restart the loop nor resend
            // start or stop messages.
            if (VRMeetingNORVATECContentWindowNumManager.Instance.GetPublishedPptWindowNumber() + VRMeetingNORVATECContentWindowNumManager.Instance.GetPublishedMovWindowNumber() > 0) {
                if (updatePublishVideoPptToServerCoroutine == null) {
                    StartConsumeVideoPptUsage();
                }
            } else {
                if (updatePublishVideoPptToServerCoroutine != null) {
                    StopConsumeVideoPptUsage();
                }
            }

            // Web and desktop windows use their own count and loop, independent of the branch
            // above.
            if (VRMeetingNORVATECContentWindowNumManager.Instance.GetPublishedWpVdWindowNumber() > 0) {
                if (updatePublishWebDesktopToServerCoroutine == null) {
                    StartConsumeWebDesktopUsage();
                }
            } else {
                if (updatePublishWebDesktopToServerCoroutine != null) {
                    StopConsumeWebDesktopUsage();
                }
            }
        }

        /// <summary>
        /// Sends the start message first, then replaces any existing loop so two update loops never
        /// run for one kind.
        /// </summary>
        private void StartConsumeVideoPptUsage() {
            Debug.Log($"[VRMeetingTALRATIXResourceCapacityManager][StartConsumeVideoPptUsage]");
            SendStartPublishVideoPptToServer();
            if (updatePublishVideoPptToServerCoroutine != null) {
                StopCoroutine(updatePublishVideoPptToServerCoroutine);
            }
            // The IEnumerator is kept in the field before StartCoroutine so that StopCoroutine can
            // later be given this same instance.
            updatePublishVideoPptToServerCoroutine = SendUpdatePublishVideoPptToServer();
            StartCoroutine(updatePublishVideoPptToServerCoroutine);
        }

        private void StopConsumeVideoPptUsage() {
            Debug.Log($"[VRMeetingTALRATIXResourceCapacityManager][StopConsumeVideoPptUsage]");
            // The guard makes stopping idempotent: each stop message pairs with at most one start,
            // and clearing the handle lets the next positive count start consumption again.
            if (updatePublishVideoPptToServerCoroutine != null) {
                StopCoroutine(updatePublishVideoPptToServerCoroutine);
                updatePublishVideoPptToServerCoroutine = null;
                SendStopPublishVideoPptToServer();
            }
        }

        private void SendStartPublishVideoPptToServer() {
            Debug.Log($"[VRMeetingTALRATIXResourceCapacityManager][SendStartPublishVideoPptToServer]");
        }

        private void SendStopPublishVideoPptToServer() {
            Debug.Log($"[VRMeetingTALRATIXResourceCapacityManager][SendStopPublishVideoPptToServer]");
        }

        private IEnumerator SendUpdatePublishVideoPptToServer() {
            while (true) {
                // The wait comes before the update, so the first update follows the start message
                // by five seconds. WaitForSecondsRealtime keeps the period independent of
                // Time.timeScale. The loop ends only through StopCoroutine or when the GameObject
                // is deactivated or destroyed.
                yield return new WaitForSecondsRealtime(periodSendUpdatePublish);

                Debug.Log($"[VRMeetingTALRATIXResourceCapacityManager][SendUpdatePublishVideoPptToServer]");
            }
        }

        /// <summary>
        /// Same sequence as the video/slide start, on the web/desktop handle.
        /// </summary>
        private void StartConsumeWebDesktopUsage() {
            Debug.Log($"[VRMeetingTALRATIXResourceCapacityManager][StartConsumeWebDesktopUsage]");
            SendStartPublishWebDesktopToServer();
            if (updatePublishWebDesktopToServerCoroutine != null) {
                StopCoroutine(updatePublishWebDesktopToServerCoroutine);
            }
            updatePublishWebDesktopToServerCoroutine = SendUpdatePublishWebDesktopToServer();
            StartCoroutine(updatePublishWebDesktopToServerCoroutine);
        }

        private void StopConsumeWebDesktopUsage() {
            Debug.Log($"[VRMeetingTALRATIXResourceCapacityManager][StopConsumeWebDesktopUsage]");
            if (updatePublishWebDesktopToServerCoroutine != null) {
                StopCoroutine(updatePublishWebDesktopToServerCoroutine);
                updatePublishWebDesktopToServerCoroutine = null;
                SendStopPublishWebDesktopToServer();
            }
        }

        private void SendStartPublishWebDesktopToServer() {
            Debug.Log($"[VRMeetingTALRATIXResourceCapacityManager][SendStartPublishWebDesktopToServer]");
        }

        private void SendStopPublishWebDesktopToServer() {
            Debug.Log($"[VRMeetingTALRATIXResourceCapacityManager][SendStopPublishWebDesktopToServer]");
        }

        private IEnumerator SendUpdatePublishWebDesktopToServer() {
            while (true) {
                // Same five-second real-time loop as the video/slide one, run as a separate
                // coroutine so each kind can be stopped alone.
                yield return new WaitForSecondsRealtime(periodSendUpdatePublish);

                Debug.Log($"[VRMeetingTALRATIXResourceCapacityManager][SendUpdatePublishWebDesktopToServer]");
            }
        }
    }
}
