// The host-lock events of the host-control events (Assets/1.VRMeeting/7.Features/19.HostControl/HostControlEvents.cs) that
// the tablet and the sharing viewers use, and the roles panel's opening that the placed-objects panel uses, copied until that file joins the build with host control; it replaces these then.
namespace VRMeeting.Events.HostControl
{
    public class HostControlBeRequestedToLock3dDrawingEvent
    {
        public readonly bool isLock;

        public HostControlBeRequestedToLock3dDrawingEvent(bool inIsLock)
        {
            isLock = inIsLock;
        }
    }

    public class HostControlBeRequestedToLockEmojiEvent
    {
        public readonly bool isLock;

        public HostControlBeRequestedToLockEmojiEvent(bool inIsLock)
        {
            isLock = inIsLock;
        }
    }

    public class HostControlBeRequestedToLockLaserEvent
    {
        public readonly bool isLock;

        public HostControlBeRequestedToLockLaserEvent(bool inIsLock)
        {
            isLock = inIsLock;
        }
    }

    public class HostControlBeRequestedToLockShareEvent
    {
        public readonly bool isLock;

        public HostControlBeRequestedToLockShareEvent(bool inIsLock)
        {
            isLock = inIsLock;
        }
    }

    public class HostControlBeRequestedToLockSnapshotEvent
    {
        public readonly bool isLock;

        public HostControlBeRequestedToLockSnapshotEvent(bool inIsLock)
        {
            isLock = inIsLock;
        }
    }

    public class HostControlBeRequestedToLockTeamNoteEvent
    {
        public readonly bool isLock;

        public HostControlBeRequestedToLockTeamNoteEvent(bool inIsLock)
        {
            isLock = inIsLock;
        }
    }

    public class HostControlBeRequestedToMuteEvent
    {
        public readonly bool isMute;

        public HostControlBeRequestedToMuteEvent(bool inIsMute)
        {
            isMute = inIsMute;
        }
    }

    public class HostControlRequestToSetHostControlGenieBtnStatusEvent
    {
        public readonly bool enable;

        public HostControlRequestToSetHostControlGenieBtnStatusEvent(bool inEnable)
        {
            enable = inEnable;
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

    public class OpenRolesAndPermissionPanelEvent
    {
        public OpenRolesAndPermissionPanelEvent() { }
    }
}
