// The caption event the host control listens to, from the captions' events (Assets/1.VRMeeting/7.Features/
// tmDevCaptions_for3.16.17_/CaptionEvents.cs), until that file joins the build with the captions issue and replaces this.
namespace VRMeeting.Events.Caption
{
    public class CaptionMeetingStateUpdateEvent
    {
        public readonly bool triggeredByJoinRoom = false;
        public readonly bool triggeredByLeaveRoom = false;

        public CaptionMeetingStateUpdateEvent(bool triggeredByJoinRoom = false, bool triggeredByLeaveRoom = false)
        {
            this.triggeredByJoinRoom = triggeredByJoinRoom;
            this.triggeredByLeaveRoom = triggeredByLeaveRoom;
        }
    }
}
