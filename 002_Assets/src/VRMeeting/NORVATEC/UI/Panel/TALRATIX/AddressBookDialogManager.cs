/*
 * Owns the address book's dialogs. Awake spawns three instances of one prefab under this object:
 * the common confirm dialog, the private-talk confirm dialog and the wait dialog. The
 * edit-chat-name view is assigned in the scene. Both confirm openers share one routine that opens
 * the dialog, fills each text from a key or a literal and rewires both callbacks, so each open
 * replaces the previous callbacks. The name editor keeps its callbacks in fields, re-checks the
 * name on every input change and trims it on confirm.
 */
using System;
using SmartLocalization;
using UnityEngine;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    /// <summary>
    /// The address book's dialogs: confirm-or-cancel (a text is given as a localization key, else as the text itself),
    /// the chat-name editor with its length and empty-name checks, and the wait dialog. A dialog closes when pressed.
    /// </summary>
    public class AddressBookDialogManager : MonoBehaviour
    {
        /// <summary>
        /// One prefab serves all three dialogs and must carry an AddressBookWaitDialogController.
        /// </summary>
        [SerializeField] private GameObject dialogPrefab;
        [SerializeField] private AddressBookEditChatNameDialogView editChatNameDialogView;

        private AddressBookWaitDialogController commonDialog;
        private AddressBookWaitDialogController privateTalkDialog;
        private AddressBookWaitDialogController waitDialog;
        private Action<string> editChatNameConfirmCallback;
        private Action editChatNameCancelCallback;

        private void Awake()
        {
            // The open and close calls below use these instances; the names tell them apart in the
            // hierarchy.
            commonDialog = CreateDialog("ConfirmDialog");
            privateTalkDialog = CreateDialog("PrivateTalkDialog");
            waitDialog = CreateDialog("WaitDialog");
        }

        private AddressBookWaitDialogController CreateDialog(string dialogName)
        {
            GameObject dialog = Instantiate(dialogPrefab, transform);
            dialog.name = dialogName;
            return dialog.GetComponent<AddressBookWaitDialogController>();
        }

        public void OpenCommonConfirmOrcancelDialog(string titleKey, string title, string messageKey, string message, string confirmKey, string confirm,
            string cancelKey, string cancel, Action confirmCallback, Action cancelCallback)
        {
            OpenConfirmOrCancelDialog(commonDialog, titleKey, title, messageKey, message, confirmKey, confirm, cancelKey, cancel, confirmCallback, cancelCallback);
        }

        public void OpenPrivateTalkConfirmOrcancelDialog(string titleKey, string title, string messageKey, string message, string confirmKey, string confirm,
            string cancelKey, string cancel, Action confirmCallback, Action cancelCallback)
        {
            OpenConfirmOrCancelDialog(privateTalkDialog, titleKey, title, messageKey, message, confirmKey, confirm, cancelKey, cancel, confirmCallback, cancelCallback);
        }

        private static void OpenConfirmOrCancelDialog(AddressBookWaitDialogController dialog, string titleKey, string title, string messageKey, string message,
            string confirmKey, string confirm, string cancelKey, string cancel, Action confirmCallback, Action cancelCallback)
        {
            Debug.Log("[AddressBookDialogManager][OpenConfirmOrCancelDialog] " + titleKey + title);
            // Every text and both callbacks are overwritten after opening, so nothing from the
            // previous use remains.
            dialog.Open();
            dialog.SetTitle(Text(titleKey, title));
            dialog.SetMessage(Text(messageKey, message));
            dialog.SetConfirmButtonText(Text(confirmKey, confirm));
            dialog.SetCancelButtonText(Text(cancelKey, cancel));
            // Confirm-or-cancel dialogs always show the cancel button and no countdown.
            dialog.EnableCancelButton(true);
            dialog.EnableCountdown(false);
            dialog.SetConfirmButtonClickedCallback(confirmCallback);
            dialog.SetCancelButtonClickedCallback(cancelCallback);
        }

        private static string Text(string key, string text)
        {
            // A non-empty key wins and is looked up; only a null or empty key shows the literal.
            // Example: a key of "" with the text "Delete?" shows "Delete?", while any non-empty
            // key ignores its text.
            return string.IsNullOrEmpty(key) ? text : LanguageManager.Instance.GetTextValue(key);
        }

        public void OpenEditChatNameDialogDialog(string titleKey, string messageKey, string confirmKey, string cancelKey, string exceedLimitErrorKey,
            string emptyErrorKey, string chatName, int maxLength, Action<string> confirmCallback, Action cancelCallback)
        {
            Debug.Log("[AddressBookDialogManager][OpenEditChatNameDialogDialog] " + titleKey);
            // Stored in fields because the confirm and cancel handlers below invoke them later; a
            // new open replaces them.
            editChatNameConfirmCallback = confirmCallback;
            editChatNameCancelCallback = cancelCallback;
            editChatNameDialogView.gameObject.SetActive(true);
            // Unlike the confirm dialogs, these values are passed on as given, with no choice
            // between key and literal here.
            editChatNameDialogView.SetTitle(titleKey);
            editChatNameDialogView.SetMessage(messageKey);
            editChatNameDialogView.SetConfirmButtonText(confirmKey);
            editChatNameDialogView.SetCancelButtonText(cancelKey);
            editChatNameDialogView.SetInputInvalidErrorText(exceedLimitErrorKey);
            editChatNameDialogView.SetInputEmptyErrorText(emptyErrorKey);
            editChatNameDialogView.SetChatGroupNameMaxLength(maxLength);
            editChatNameDialogView.EnableCancelButton(true);
            editChatNameDialogView.SetInputFieldText(chatName);
            // Running the check on the initial name makes the error text and the confirm button
            // correct before any typing.
            OnEditChatNameInputChanged(chatName);
        }

        /// <summary>The name field changed: an empty name or one over the limit shows its error and cannot be confirmed.</summary>
        public void OnEditChatNameInputChanged(string chatName)
        {
            // Counts every character as typed, spaces included.
            editChatNameDialogView.SetInputLengthText(chatName.Length);
            bool empty = string.IsNullOrWhiteSpace(chatName);
            // Example with a limit of 20: "   " is empty and shows the empty error, and 21 letters
            // are too long. A name of 25 spaces counts as empty, since emptiness is checked first.
            bool tooLong = chatName.Length > editChatNameDialogView.GetChatGroupNameMaxLength();
            if (empty)
            {
                editChatNameDialogView.ShowInputEmptyErrorText();
            }
            else if (tooLong)
            {
                editChatNameDialogView.ShowInputInvalidErrorText();
            }
            else
            {
                editChatNameDialogView.HideInputErrorText();
            }
            // Confirm can be pressed only when neither error applies.
            editChatNameDialogView.EnableConfirmButtonInteractable(!empty && !tooLong);
        }

        public void OnEditChatNameConfirmPress()
        {
            // The name is trimmed only here, so "  Team " passes "Team" to the callback even
            // though the length check counted 7 characters.
            string chatName = editChatNameDialogView.GetInputFieldContent().Trim();
            editChatNameDialogView.gameObject.SetActive(false);
            editChatNameConfirmCallback?.Invoke(chatName);
        }

        public void OnEditChatNameCancelPress()
        {
            editChatNameDialogView.gameObject.SetActive(false);
            editChatNameCancelCallback?.Invoke();
        }

        public void CloseDialog()
        {
            commonDialog.Close();
            privateTalkDialog.Close();
            // The wait dialog stays open here; only CloseWaitDialog closes it.
            editChatNameDialogView.gameObject.SetActive(false);
        }

        public void CloseWaitDialog()
        {
            waitDialog.Close();
        }
    }
}
