using CommonComponent;
using VRMeeting.Altatro.Calendar;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.Portal;
using VRMeeting.Data;

namespace VRMeeting.Minimap
{
    /// <summary>
    /// The minimap's join panel for a dynamic space the user may not enter directly: the space's door portal opens once
    /// a session's ID and code check out (the calendar's join panel does the asking).
    /// </summary>
    public class MinimapJoinInputDialog : AltatroCalendarInputJoinSessionController
    {
        private AltatroSuperAppPortalModel targetPortal;

        /// <summary>
        /// Must run before SetDynamicSessionData, which writes into targetPortal and would throw if
        /// it were still null. The portal opens at this dialog's own position and rotation.
        /// </summary>
        public void SetTargetRoomToken(string roomToken)
        {
            OrgMeetingAndTypeModel meeting = ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.GetOrgMeetingData(roomToken);
            targetPortal = new AltatroSuperAppPortalModel();
            targetPortal.RoomId = meeting.roomId;
            targetPortal.RoomToken = roomToken;
            targetPortal.sceneKey = meeting.customScene;
            targetPortal.OpenOnPosition = transform.position;
            targetPortal.OpenOnRotation = transform.rotation.eulerAngles;
            OpenPanel(targetPortal);
        }

        /// <summary>The session running in the space, if any: the door portal opens onto its room.</summary>
        public void SetDynamicSessionData(DynamicSessionData sessionData)
        {
            // With no session, the portal keeps the meeting's own room and scene.
            if (sessionData != null)
            {
                targetPortal.RoomId = sessionData.dynamicRoomId;
                targetPortal.sceneKey = sessionData.customScene;
            }
        }
    }
}
