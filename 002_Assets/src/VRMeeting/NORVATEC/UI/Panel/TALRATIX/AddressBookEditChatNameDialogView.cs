/*
 * Shows the dialog for naming a chat group: a title, a message, confirm and cancel labels, an
 * input field with a length counter, and an error line. Labels are set by localization key. Each
 * setter stores its key before resolving it through SmartLocalization's LanguageManager, so
 * ChangeLanguage can resolve the same keys again when the language changes. Every text write goes
 * through SetText, which skips any label left unassigned in the inspector.
 */
#pragma warning disable CS19

using TMPro;
using UnityEngine;
using VRMeeting.Menu;
using VRMeeting.Account;
using ViveSR.SpatialAnchor;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    public class AddressBookEditChatNameDialogView : MenuView
    {
        [SerializeField]
        private TextMeshProUGUI titleText;

        [SerializeField]
        private TextMeshProUGUI messageText;

        [SerializeField]
        private TextMeshProUGUI confirmButtonText;

        [SerializeField]
        private TextMeshProUGUI cancelButtonText;

        [SerializeField]
        private TextMeshProUGUI inputErrorText;

        [SerializeField]
        private TMP_InputField inputFieldText;

        [SerializeField]
        private TextMeshProUGUI inputFieldPlaceHolderText;

        [SerializeField]
        private TextMeshProUGUI inputLengthText;

        [SerializeField]
        private GameObject inputFieldCloseButton;

        [SerializeField]
        private InteractButton confirmButton;

        [SerializeField]
        private GameObject cancelButton;

        [SerializeField]
        private BaseKeyBoardSpawner keyboardSpawner;

        /// <summary>
        /// Keys stay empty until their setter runs; ChangeLanguage resolves whatever is stored
        /// here.
        /// </summary>
        private string titleTextKey = "";
        private string messageTextKey = "";
        private string confirmButtonTextKey = "";
        private string cancelButtonTextKey = "";
        private string inputEmptyErrorTextKey = "";
        private string inputInvalidErrorTextKey = "";

        /// <summary>
        /// Zero until SetChatGroupNameMaxLength runs, in which case the counter reads "n/0". The
        /// view only displays and returns this limit; it does not enforce it.
        /// </summary>
        private int maxChatGroupNameLength;

        public void ChangeLanguage()
        {
            SetText(titleText, SmartLocalization.LanguageManager.Instance.GetTextValue(titleTextKey));
            SetText(messageText, SmartLocalization.LanguageManager.Instance.GetTextValue(messageTextKey));
            SetText(confirmButtonText, SmartLocalization.LanguageManager.Instance.GetTextValue(confirmButtonTextKey));
            SetText(cancelButtonText, SmartLocalization.LanguageManager.Instance.GetTextValue(cancelButtonTextKey));
            // An empty error line stays empty, while a shown error is resolved again from the
            // invalid-input key.
            SetText(inputErrorText, string.IsNullOrEmpty(inputErrorText.text) ? "" : SmartLocalization.LanguageManager.Instance.GetTextValue(inputInvalidErrorTextKey));
        }

        public void SetTitle(string titleKey)
        {
            titleTextKey = titleKey;
            SetText(titleText, SmartLocalization.LanguageManager.Instance.GetTextValue(titleTextKey));
        }

        public void SetMessage(string messageKey)
        {
            messageTextKey = messageKey;
            SetText(messageText, SmartLocalization.LanguageManager.Instance.GetTextValue(messageTextKey));
        }

        public void SetConfirmButtonText(string buttonTextKey)
        {
            confirmButtonTextKey = buttonTextKey;
            SetText(confirmButtonText, SmartLocalization.LanguageManager.Instance.GetTextValue(confirmButtonTextKey));
        }

        public void SetCancelButtonText(string buttonTextKey)
        {
            cancelButtonTextKey = buttonTextKey;
            SetText(cancelButtonText, SmartLocalization.LanguageManager.Instance.GetTextValue(cancelButtonTextKey));
        }

        /// <summary>
        /// The counter follows the value's length even when the input field isn't assigned.
        /// </summary>
        public void SetInputFieldText(string value)
        {
            if (inputFieldText != null)
            {
                inputFieldText.text = value;
            }
            SetInputLengthText(value.Length);
        }

        /// <summary>
        /// The invalid and empty error pairs share one error line. Each Set method stores its key
        /// and shows the text at once, and each Show method redisplays its stored key, so whichever
        /// runs last is what appears.
        /// </summary>
        public void SetInputInvalidErrorText(string errorKey)
        {
            inputInvalidErrorTextKey = errorKey;
            SetText(inputErrorText, SmartLocalization.LanguageManager.Instance.GetTextValue(inputInvalidErrorTextKey));
        }

        public void ShowInputInvalidErrorText()
        {
            SetText(inputErrorText, SmartLocalization.LanguageManager.Instance.GetTextValue(inputInvalidErrorTextKey));
        }

        public void SetInputEmptyErrorText(string errorKey)
        {
            inputEmptyErrorTextKey = errorKey;
            SetText(inputErrorText, SmartLocalization.LanguageManager.Instance.GetTextValue(inputEmptyErrorTextKey));
        }

        public void ShowInputEmptyErrorText()
        {
            SetText(inputErrorText, SmartLocalization.LanguageManager.Instance.GetTextValue(inputEmptyErrorTextKey));

        }

        /// <summary>
        /// Clearing to an empty string also keeps ChangeLanguage from bringing the error back.
        /// </summary>
        public void HideInputErrorText()
        {
            SetText(inputErrorText, "");
        }

        public void SetInputFieldPlaceHolderText(string placeHolder)
        {
            SetText(inputFieldPlaceHolderText, placeHolder);
        }

        /// <summary>
        /// Formats the counter as length/limit; for example, a length of 6 and a limit of 20 give
        /// "6/20".
        /// </summary>
        public void SetInputLengthText(int length)
        {
            SetText(inputLengthText, $"{length}/{maxChatGroupNameLength}");
        }

        private void SetText(TextMeshProUGUI theText, string value)
        {
            if (theText != null)
            {
                theText.SetText(value, true);
            }
        }

        /// <summary>
        /// Acts only when the requested state differs from the button's IsEnable. When enabling, it
        /// also resets the button to its normal look.
        /// </summary>
        public void EnableConfirmButtonInteractable(bool enable)
        {
            if (confirmButton != null && confirmButton.IsEnable != enable)
            {
                confirmButton.SetBtnEnable(enable);
                if (enable)
                {
                    confirmButton.SetBtnToNormal();
                }
            }
        }

        /// <summary>
        /// Shows or hides the whole cancel button object rather than only its interactivity.
        /// </summary>
        public void EnableCancelButton(bool enable)
        {
            if (cancelButton != null)
            {
                cancelButton.SetActive(enable);
            }
        }

        public string GetInputFieldContent()
        {
            return inputFieldText.text;
        }

        public void SetChatGroupNameMaxLength(int length)
        {
            maxChatGroupNameLength = length;
        }

        public int GetChatGroupNameMaxLength()
        {
            return maxChatGroupNameLength;
        }

        public BaseKeyBoardSpawner getKeyboardSpawner()
        {
            return keyboardSpawner;
        }
    }
}
