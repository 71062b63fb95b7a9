/*
 * Holds one flag per host-control lock and maps each HostControlCommand onto its flag, so callers
 * can read or write a lock by command instead of by field. IsLocked and SetLocked cover the same
 * nine commands.
 */
using System;

namespace VRMeeting.HostControl
{
    /// <summary>
    /// The room's host-control status as the web service keeps it: which locks the host set for all members.
    /// </summary>
    [Serializable]
    public class HostControlStatusData
    {
        public bool isMute;
        public bool isLockTeleport;
        public bool isLockShare;
        public bool isLockToSeat;
        public bool isLockSnapshot;
        public bool isLockDrawing;
        public bool isLockLaser;
        public bool isLockTeamNote;
        public bool isLockEmoji;

        /// <summary>
        /// Returns false for None and for any value outside the nine lock commands. Because of
        /// this, enumerating every HostControlCommand through this method never reports None as
        /// locked.
        /// </summary>
        public bool IsLocked(HostControlCommand command)
        {
            switch (command)
            {
                case HostControlCommand.Mute: return isMute;
                case HostControlCommand.LockTeleport: return isLockTeleport;
                case HostControlCommand.LockShare: return isLockShare;
                case HostControlCommand.LockToSeat: return isLockToSeat;
                case HostControlCommand.LockSnapshot: return isLockSnapshot;
                case HostControlCommand.LockDrawing: return isLockDrawing;
                case HostControlCommand.LockLaser: return isLockLaser;
                case HostControlCommand.LockTeamNote: return isLockTeamNote;
                case HostControlCommand.LockEmoji: return isLockEmoji;
                default: return false;
            }
        }

        /// <summary>
        /// Does nothing for None or any unknown command. A command that has no case here reads as
        /// unlocked and cannot be set.
        /// </summary>
        public void SetLocked(HostControlCommand command, bool isLock)
        {
            switch (command)
            {
                case HostControlCommand.Mute: isMute = isLock; break;
                case HostControlCommand.LockTeleport: isLockTeleport = isLock; break;
                case HostControlCommand.LockShare: isLockShare = isLock; break;
                case HostControlCommand.LockToSeat: isLockToSeat = isLock; break;
                case HostControlCommand.LockSnapshot: isLockSnapshot = isLock; break;
                case HostControlCommand.LockDrawing: isLockDrawing = isLock; break;
                case HostControlCommand.LockLaser: isLockLaser = isLock; break;
                case HostControlCommand.LockTeamNote: isLockTeamNote = isLock; break;
                case HostControlCommand.LockEmoji: isLockEmoji = isLock; break;
            }
        }
    }
}
