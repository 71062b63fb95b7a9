namespace VRMeeting.Menu
{
    /// <summary>
    /// A viewer that shares its file with the room; ReplaceSharing stops its sharing when another file takes its place.
    /// </summary>
    public interface ISharingMenu
    {
        /// <summary>
        /// Called on the viewer whose sharing another file takes over.
        /// </summary>
        void ReplaceSharing();
    }
}
