namespace VRMeeting
{
    /// <summary>
    /// Where the desktop (non-VR) viewer is.
    /// </summary>
    public static class NoneVRPlayerUtils
    {
        /// <summary>The viewer is in a container space (a building) rather than in a space.</summary>
        public static bool IsInContainer()
        {
            return VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isContainer;
        }
    }
}
