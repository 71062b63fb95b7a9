namespace VRMeeting.Tutorial.Event
{
    /// <summary>The settings panel opened or closed: open drop-down menus close.</summary>
    public class SettingPanelOpenCloseEvent
    {
    }
}
