using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.Portal;

namespace VRMeeting.Altatro.Events
{
    /// <summary>Go through a portal to another room (a dynamic session's room when the session is given).</summary>
    public class AltatroUseSuperAppPortalTransitToOtherRoomEvent
    {
        public readonly AltatroSuperAppPortalModel portalModel;
        public readonly DynamicSessionData sessionData;

        public AltatroUseSuperAppPortalTransitToOtherRoomEvent(AltatroSuperAppPortalModel portalModel, DynamicSessionData sessionData)
        {
            this.portalModel = portalModel;
            this.sessionData = sessionData;
        }
    }
}
