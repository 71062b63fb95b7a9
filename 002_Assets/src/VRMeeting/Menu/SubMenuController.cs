namespace VRMeeting.Menu
{
    /// <summary>
    /// A menu opened from another menu's button; Init prepares it after it is placed.
    /// </summary>
    public abstract class SubMenuController : MenuController
    {
        public virtual void Init()
        {
        }
    }
}
