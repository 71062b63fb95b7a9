/*
 * Reports a room entry to the OMC manager with the signed-in user's id, the room token, the
 * current timestamp and a running request number. Success and failure are logged per request, and
 * the token is logged only through GetHideString.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Altatro.TALRATIX.OMC;
using VRMeeting.TimeUtils;

namespace VRMeeting
{
    /// <summary>
    /// Reports the user's use of TALRATIX rooms to the OMC's usage service (each report numbered).
    /// </summary>
    public class VRMeetingResourceUsageManager : ManagerComponent<VRMeetingResourceUsageManager>
    {
        /// <summary>
        /// The counter is pre-incremented per send, so the first report is numbered 1. The
        /// callbacks get that number back so log lines can be matched to sends, and a new component
        /// starts again from 0.
        /// </summary>
        private long requestIndex;

        public void SendEnterRoom(string roomToken)
        {
            Debug.Log("[VRMeetingResourceUsageManager][SendEnterRoom] " + SyncStringUtils.GetHideString(roomToken, 3));
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.SendEnterRoom(VRMeetingDataManager.instance.UsersData.Me.Profile.Id, roomToken,
                TimeUtility.GetCurTimeStamp(), ++requestIndex,
                (long index) => Debug.Log("[VRMeetingResourceUsageManager][SendEnterRoom] sent " + index),
                (ErrorResponse error, long index) => Debug.LogError("[VRMeetingResourceUsageManager][SendEnterRoom] " + index + ": " + error.Msg));
        }
    }
}
