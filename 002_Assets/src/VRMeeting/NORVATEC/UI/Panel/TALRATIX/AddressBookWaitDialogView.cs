/*
 * Holds the wait dialog's labels, cancel button and countdown text, and writes plain strings into
 * them as AddressBookWaitDialogController asks. Each setter does nothing when its inspector
 * reference is missing.
 */
using System;
using UnityEngine;
using VRMeeting.Menu;
using TMPro;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    public class AddressBookWaitDialogView : MenuView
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
        private TextMeshProUGUI countdownText;

        [SerializeField]
        private GameObject cancelButton;

        public void ChangeLanguage()
        {
        }

        public void SetTitle(string title)
        {
            if (titleText != null)
            {
                titleText.text = title;
            }
        }

        public void SetMessage(string message)
        {
            if (messageText != null)
            {
                messageText.text = message;
            }
        }

        public void SetConfirmButtonText(string buttonText)
        {
            if (confirmButtonText != null)
            {
                confirmButtonText.text = buttonText;
            }
        }

        public void SetCancelButtonText(string buttonText)
        {
            if (cancelButtonText != null)
            {
                cancelButtonText.text = buttonText;
            }
        }

        /// <summary>
        /// Hides or shows the whole cancel button object.
        /// </summary>
        public void EnableCancelButton(bool enable)
        {
            if (cancelButton != null)
            {
                cancelButton.SetActive(enable);
            }
        }

        /// <summary>
        /// Toggles the countdown text's GameObject, so a hidden countdown still accepts
        /// SetCountdownTime updates.
        /// </summary>
        public void EnableCountdown(bool enable)
        {
            if (countdownText != null)
            {
                countdownText.gameObject.SetActive(enable);
            }
        }

        public void SetCountdownTime(int seconds)
        {
            // Values outside 0 to 5999 are logged and leave the previous text on screen.
            if (seconds > 5999 || seconds < 0)
            {
                Debug.LogError("[AddressBookWaitDialogView][SetCountdownTime] Invalid seconds.");
                return;
            }

            if (countdownText != null)
            {
                // Formats minutes and seconds as two digits each; for example, 125 seconds shows
                // "02:05".
                TimeSpan timeSpan = TimeSpan.FromSeconds(seconds);
                string displayTime = string.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
                countdownText.text = displayTime;
            }
        }
    }
}
