// The share-lock events of the host-control events (Assets/1.VRMeeting/7.Features/19.HostControl/HostControlEvents.cs),
// whose file joins the build with host control; that file's copies replace these then.
namespace VRMeeting.Events.HostControl
{
    public class HostControlBeRequestedToLockShareEvent
    {
        public readonly bool isLock;

        public HostControlBeRequestedToLockShareEvent(bool inIsLock)
        {
            isLock = inIsLock;
        }
    }

    public class HostControlUiRequestShareStatusEvent
    {
        public HostControlUiRequestShareStatusEvent() { }
    }

    public class HostControlUpdateUiShareStatusEvent
    {
        public readonly bool isBeLockedShare;

        public HostControlUpdateUiShareStatusEvent(bool inLock)
        {
            isBeLockedShare = inLock;
        }
    }
}
