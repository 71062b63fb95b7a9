using System;
using CommonComponent;
using UnityEngine;
using VRMeeting.Altatro.TALRATIX.OMC;

namespace VRMeeting.CaptionAIUsage
{
    /// <summary>
    /// Meters an AI feature of the organisation for the OMC: while enabled and its feature is in use, the time counts; each
    /// stretch (ended by a stop, a disable or an app pause) is sent as an ai_usage event of the feature's type.
    /// </summary>
    public abstract class CaptionAIUsageReporter : MonoBehaviour
    {
        private long startTimestamp;
        private float startTime;
        private bool isCounting;

        /// <summary>The OMC's AI feature type: 0 caption, 1 meeting transcription.</summary>
        protected abstract int UsageType { get; }

        protected virtual bool IsInUse => true;

        protected virtual void OnEnable()
        {
            StartCounting();
        }

        protected virtual void OnDisable()
        {
            Report();
        }

        public void OnAppPause(bool isPause)
        {
            if (isPause)
            {
                Report();
            }
            else if (enabled)
            {
                StartCounting();
            }
        }

        protected void StartCounting()
        {
            if (!isCounting && IsInUse)
            {
                isCounting = true;
                startTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                startTime = Time.unscaledTime;
            }
        }

        /// <summary>Sends the stretch counted so far (ms on the app's clock from its start).</summary>
        protected void Report()
        {
            if (!isCounting)
            {
                return;
            }
            isCounting = false;
            long endTimestamp = startTimestamp + (long)((Time.unscaledTime - startTime) * 1000f);
            string roomId = CaptionUtils.GetCurrentFileRoomData()?.roomId;
            Debug.Log("[CaptionAIUsageReporter][Report] type: " + UsageType + ", ms: " + (endTimestamp - startTimestamp));
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.SendAIUsage(CaptionUtils.GetAccountId(), roomId, CaptionUtils.GetOrgId(), UsageType,
                startTimestamp, endTimestamp, null, error => Debug.LogWarning("[CaptionAIUsageReporter][Report] failed: " + error.Code));
        }
    }
}
