using System;
using TMPro;
using UnityEngine;

namespace VRMeeting.UsersProfile.UI
{
    /// <summary>
    /// The switch panel's confirm dialog (enter a building, switch to an organisation): shows the chosen name, and on
    /// confirm hands its id to the panel. Once "don't show again" is confirmed for a dialog id, later choices are
    /// confirmed without it.
    /// </summary>
    public class SwitchBuildingDialogCtrl : MonoBehaviour
    {
        private const string DontShowAgainOption = "DialogOptionOk";

        [SerializeField] private TextMeshProUGUI nameText;
        [SerializeField] private GameObject dontShowAgainCheckedObj;

        private Action<string> onConfirm;
        private string selectedId;
        private string dialogId;

        public void Initialize(Action<string> onConfirm)
        {
            this.onConfirm = onConfirm;
        }

        public void SetInfo(string name, string id)
        {
            nameText.text = name;
            selectedId = id;
        }

        public void Open(string dialogId)
        {
            this.dialogId = dialogId;
            if (VRMeetingDialogManager.instance.GetDontShowAgain(dialogId, out string option))
            {
                Debug.Log("[SwitchBuildingDialogCtrl][Open] " + dialogId + " not shown again: " + option);
                onConfirm?.Invoke(selectedId);
                return;
            }
            dontShowAgainCheckedObj.SetActive(false);
            gameObject.SetActive(true);
        }

        public void OnDontShowAgainBtnClick()
        {
            dontShowAgainCheckedObj.SetActive(!dontShowAgainCheckedObj.activeSelf);
        }

        public void OnConfirmBtnClick()
        {
            if (dontShowAgainCheckedObj.activeSelf)
            {
                VRMeetingDialogManager.instance.SaveDontShowAgain(dialogId, true, DontShowAgainOption);
            }
            gameObject.SetActive(false);
            onConfirm?.Invoke(selectedId);
        }

        public void OnCancelBtnClick()
        {
            gameObject.SetActive(false);
        }
    }
}
