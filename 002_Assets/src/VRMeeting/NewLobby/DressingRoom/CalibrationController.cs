using System;
using CommonComponent;
using UnityEngine;
using VRMeeting.Users;

namespace VRMeeting.NewLobby.DressingRoom
{
    /// <summary>
    /// The height calibration menu: the user stands up and saves, which keeps the headset's height as their standing
    /// height, or cancels. Either ends the calibration (true when saved).
    /// </summary>
    public class CalibrationController : MonoBehaviour
    {
        private Action<bool> onCalibrationEndCallback;

        public Action<bool> OnCalibrationEndCallback
        {
            get { return onCalibrationEndCallback; }
            set { onCalibrationEndCallback = value; }
        }

        public void OnSaveBtnClick()
        {
            User me = VRMeetingDataManager.instance.UsersData.Me;
            me.StandPoseHmdHeight = VRSystem.instance.HmdManager.CameraHeadObj.transform.position.y;
            Debug.Log("[CalibrationController][OnSaveBtnClick] standing height: " + me.StandPoseHmdHeight);
            onCalibrationEndCallback?.Invoke(true);
        }

        public void OnCancelBtnClick()
        {
            Debug.Log("[CalibrationController][OnCancelBtnClick]");
            onCalibrationEndCallback?.Invoke(false);
        }
    }
}
