namespace VRMeeting.Menu
{
    /// <summary>A menu that shares content on the screen; another share of the same kind replaces it.</summary>
    public interface ISharingMenu
    {
        void ReplaceSharing();
    }
}
