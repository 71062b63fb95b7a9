using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Where the desktop (non-VR) viewer is, placing things in front of the viewer's camera, and the frame rate it runs at.
    /// </summary>
    public static class NoneVRPlayerUtils
    {
        /// <summary>The viewer is in a container space (a building) rather than in a space.</summary>
        public static bool IsInContainer()
        {
            return VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isContainer;
        }

        /// <summary>The viewer runs at 60 frames a second at high quality, else at 30.</summary>
        public static void SetTargetFrameRateForViewerMode(VisualQuality quality)
        {
            Application.targetFrameRate = quality == VisualQuality.High ? 60 : 30;
        }

        /// <summary>Puts the object in front of the view camera at that distance, facing the viewer.</summary>
        public static void MoveInFrontOfViewCameraImmediately(Transform inTrans, float inDistance = 1f)
        {
            Transform tempCamera = Camera.main.transform;
            inTrans.position = tempCamera.position + tempCamera.forward * inDistance;
            inTrans.rotation = Quaternion.LookRotation(tempCamera.forward, Vector3.up);
        }
    }
}
