/*
 * Holds the two inspector-assigned controller models and forwards mode changes to them.
 * SwitchModelMode applies a mode to both hands alike, while SwitchModelModeStatus applies it to
 * the one hand chosen by isRight. The static instance set in Awake and cleared in OnDestroy is how
 * other code reaches it.
 */
using UnityEngine;

namespace VRMeeting
{
    /// <summary>Switches what the hand controllers show: a mode's model on both hands, or on one hand as its status changes.</summary>
    public class VRMeetingControllerModelManager : MonoBehaviour
    {
        public static VRMeetingControllerModelManager instance;

        [SerializeField]
        private ControllerModel leftControllerModel;

        [SerializeField]
        private ControllerModel rightControllerModel;

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public void SwitchModelMode(ControllerModel.Mode mode, bool isOn)
        {
            Debug.Log("[VRMeetingControllerModelManager][SwitchModelMode] " + mode + " " + isOn);
            // Both models must be assigned in the inspector, since a null one throws here, after
            // the left model has already switched.
            leftControllerModel.SwitchMode(mode, isOn);
            rightControllerModel.SwitchMode(mode, isOn);
        }

        public void SwitchModelModeStatus(bool isRight, ControllerModel.Mode mode, bool status)
        {
            Debug.Log("[VRMeetingControllerModelManager][SwitchModelModeStatus] " + (isRight ? "right " : "left ") + mode + " " + status);
            (isRight ? rightControllerModel : leftControllerModel).SwitchMode(mode, status);
        }
    }
}
