/*
 * Builds a confirm dialog from a prefab under the dialog root and fills its title, message and
 * button labels from localization keys. When either button is clicked, the dialog is destroyed and
 * then that button's callback runs. The short overload uses an OK label key and no cancel button.
 * Don't-show-again choices are stored per dialog id in PlayerPrefs, as an int flag plus an option
 * string. Priority and type are only logged.
 */
using System;
using SmartLocalization;
using UnityEngine;
using VRMeeting.NORVATEC.UI.Panel.TALRATIX;

namespace VRMeeting
{
    /// <summary>
    /// Opens the app's confirm dialogs (texts by localization key) and keeps the users' "don't show again" choices.
    /// </summary>
    public class VRMeetingDialogManager : MonoBehaviour
    {
        public enum DialogPriority
        {
            Normal,
            Error
        }

        public enum DialogType
        {
            AltatroConfirm
        }

        /// <summary>
        /// The keys are built as prefix + dialogId for the flag and prefix + dialogId + suffix for
        /// the option; for example, the id Exit gives DontShowAgain_Exit and
        /// DontShowAgain_Exit_Option.
        /// </summary>
        private const string DontShowAgainKeyPrefix = "DontShowAgain_";

        private const string OptionKeySuffix = "_Option";

        public static VRMeetingDialogManager instance;

        [SerializeField]
        private GameObject confirmDialogPrefab;

        [SerializeField]
        private Transform dialogRoot;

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

        public void OpenDialog(string dialogId, DialogPriority priority, DialogType type, string titleKey, string messageKey, Action confirmCallback)
        {
            // Passing an empty cancel key hides the cancel button, so this overload gives a
            // one-button dialog with a null cancel callback.
            OpenDialog(dialogId, priority, type, titleKey, messageKey, "STRING_MessageMenu_Btn_OK", string.Empty, confirmCallback, null);
        }

        public void OpenDialog(string dialogId, DialogPriority priority, DialogType type, string titleKey, string messageKey,
            string confirmKey, string cancelKey, Action confirmCallback, Action cancelCallback)
        {
            Debug.Log("[VRMeetingDialogManager][OpenDialog] " + dialogId + " " + priority + " " + type + " " + titleKey);
            AddressBookWaitDialogController dialog = Instantiate(confirmDialogPrefab, dialogRoot).GetComponent<AddressBookWaitDialogController>();
            dialog.Open();
            dialog.SetTitle(LanguageManager.Instance.GetTextValue(titleKey));
            dialog.SetMessage(LanguageManager.Instance.GetTextValue(messageKey));
            dialog.SetConfirmButtonText(LanguageManager.Instance.GetTextValue(confirmKey));
            // The same empty-or-null test decides whether the button is shown and whether its
            // label is looked up, so a hidden button never gets a label.
            dialog.EnableCancelButton(!string.IsNullOrEmpty(cancelKey));
            if (!string.IsNullOrEmpty(cancelKey))
            {
                dialog.SetCancelButtonText(LanguageManager.Instance.GetTextValue(cancelKey));
            }
            dialog.EnableCountdown(false);
            // Each lambda captures its own dialog, so a click destroys only that instance, then
            // invokes the caller's callback, which may be null.
            dialog.SetConfirmButtonClickedCallback(() =>
            {
                Destroy(dialog.gameObject);
                confirmCallback?.Invoke();
            });
            dialog.SetCancelButtonClickedCallback(() =>
            {
                Destroy(dialog.gameObject);
                cancelCallback?.Invoke();
            });
        }

        public bool GetDontShowAgain(string dialogId, out string optionResult)
        {
            optionResult = PlayerPrefs.GetString(DontShowAgainKeyPrefix + dialogId + OptionKeySuffix, string.Empty);
            // Only a stored 1 counts as set; a missing key reads as 0 (false) and a missing option
            // as an empty string.
            return PlayerPrefs.GetInt(DontShowAgainKeyPrefix + dialogId, 0) == 1;
        }

        public void SaveDontShowAgain(string dialogId, bool dontShowAgain, string optionResult, Action savedCallback = null)
        {
            PlayerPrefs.SetInt(DontShowAgainKeyPrefix + dialogId, dontShowAgain ? 1 : 0);
            PlayerPrefs.SetString(DontShowAgainKeyPrefix + dialogId + OptionKeySuffix, optionResult);
            // The values are written to disk now rather than at quit, and savedCallback runs after
            // that, before the method returns.
            PlayerPrefs.Save();
            savedCallback?.Invoke();
        }
    }
}
