namespace VRMeeting
{
    /// <summary>
    /// Where the desktop (non-VR) viewer is, and the frame rate it runs at.
    /// </summary>
    public static class NoneVRPlayerUtils
    {
        /// <summary>The viewer runs at 60 frames a second at high quality, else at 30.</summary>
        public static void SetTargetFrameRateForViewerMode(VisualQuality quality)
        {
            UnityEngine.Application.targetFrameRate = quality == VisualQuality.High ? 60 : 30;
        }

        /// <summary>The viewer is in a container space (a building) rather than in a space.</summary>
        public static bool IsInContainer()
        {
            return VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isContainer;
        }
    }
}
