namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    /// <summary>The status icon a profile shows.</summary>
    public enum ProfileStatus
    {
        Online,
        Idle,
        Away,
        BRB,
        Busy,
        DND,
        Offline,
        Unknown
    }
}
