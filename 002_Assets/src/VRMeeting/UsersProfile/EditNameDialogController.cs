/*
 * Keeps the last saved name, which Initialize sets and Open puts back into the input field. Save
 * trims the typed text, closes the dialog, and calls the OMC manager's UpdateSelfName only for a
 * non-empty, changed name. On success the local copies of the name are updated before the callback
 * and UpdateUserNameEvent. On failure only the callback is reset.
 */
using System;
using CommonComponent;
using TMPro;
using UnityEngine;
using VRMeeting.Altatro.TALRATIX.OMC;
using VRMeeting.Events.UserName;
using VRMeeting.Users;

namespace VRMeeting.UsersProfile
{
    /// <summary>
    /// The profile's edit-name dialog: the name typed in is saved to the business account (the OMC's update_name), then
    /// kept as the user's name and announced by UpdateUserNameEvent. SaveUserNameCallback is told when saving starts
    /// (true) and ends (false).
    /// </summary>
    public class EditNameDialogController : MonoBehaviour
    {
        [SerializeField] private GameObject dialogRoot;
        [SerializeField] private TMP_InputField nameInputField;

        /// <summary>
        /// The name last known to be saved. Open restores the field from it, and Save compares
        /// against it.
        /// </summary>
        private string userName;
        private Action<bool> saveUserNameCallback;

        public Action<bool> SaveUserNameCallback
        {
            get { return saveUserNameCallback; }
            set { saveUserNameCallback = value; }
        }

        public void Initialize(string name)
        {
            userName = name;
            nameInputField.text = name;
        }

        public void Open()
        {
            // Resetting the field drops any text that was typed and then cancelled.
            nameInputField.text = userName;
            dialogRoot.SetActive(true);
        }

        public void OnCancelBtnClick()
        {
            dialogRoot.SetActive(false);
        }

        public void OnSaveBtnClick()
        {
            string newName = nameInputField.text.Trim();
            // The dialog closes before the check, so an empty or unchanged name just closes with
            // no callback. For example, "  Ann " trims to "Ann", and if userName is "Ann" the
            // method returns.
            dialogRoot.SetActive(false);
            if (string.IsNullOrEmpty(newName) || newName == userName)
            {
                return;
            }

            Debug.Log("[EditNameDialogController][OnSaveBtnClick] " + SyncStringUtils.GetHideString(newName, 1));
            // True goes out before the request, and both the success and the error handler answer
            // with false.
            saveUserNameCallback?.Invoke(true);
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.UpdateSelfName(newName, response =>
            {
                // userName changes only on success, so after a failed save the next Open shows the
                // old name again.
                userName = newName;
                User me = VRMeetingDataManager.instance.UsersData.Me;
                me.Profile.Name = newName;
                // The TALRATIX user info may be null, but Profile.Name is set regardless.
                if (me.MyTalratixUserInfo != null)
                {
                    me.MyTalratixUserInfo.name = newName;
                }
                saveUserNameCallback?.Invoke(false);
                EventBus.TriggerEvent(new UpdateUserNameEvent(newName));
            }, error =>
            {
                Debug.LogError("[EditNameDialogController][OnSaveBtnClick] " + error.Msg);
                saveUserNameCallback?.Invoke(false);
            });
        }
    }
}
