namespace VRMeeting.HostControl
{
    /// <summary>What a host locks for a member (or for all of them): each has a web-service request and a lock event.</summary>
    public enum HostControlCommand
    {
        None,
        Mute,
        LockTeleport,
        LockShare,
        LockToSeat,
        LockSnapshot,
        LockDrawing,
        LockLaser,
        LockTeamNote,
        LockEmoji
    }
}
