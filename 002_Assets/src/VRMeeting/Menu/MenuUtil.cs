namespace VRMeeting.Menu
{
    /// <summary>
    /// Helpers the menus share (placing menus, creating buttons); each comes with the files that call it.
    /// </summary>
    public static class MenuUtil
    {
    }
}
