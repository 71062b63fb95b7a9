/*
 * Displays the height menu's two digits, their unit labels and the localized button texts, and
 * turns the digit buttons on or off as the controller asks. The flag set by SetToMetricUnit or
 * SetToImperialUnit picks meter and centimeter labels or foot and inch labels. ChangeLanguage
 * re-reads every text, including those labels, after a language switch.
 */
using SmartLocalization;
using TMPro;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The height calibration menu: two digits with up/down buttons, their unit labels, the unit switch,
    /// default, confirm and back buttons (wired to the controller in the prefab).
    /// </summary>
    public class HeightInformationMenuView : MenuView
    {
        [SerializeField]
        private TextMeshProUGUI titleText;

        [SerializeField]
        private TextMeshProUGUI digit1Text;

        [SerializeField]
        private TextMeshProUGUI digit2Text;

        [SerializeField]
        private TextMeshProUGUI digit1UnitText;

        [SerializeField]
        private TextMeshProUGUI digit2UnitText;

        [SerializeField]
        private TextMeshProUGUI confirmButtonText;

        [SerializeField]
        private TextMeshProUGUI defaultHeightButtonText;

        [SerializeField]
        private InteractButton digit1UpButton;

        [SerializeField]
        private InteractButton digit1DownButton;

        [SerializeField]
        private InteractButton digit2UpButton;

        [SerializeField]
        private InteractButton digit2DownButton;

        [SerializeField]
        private InteractButton backButton;

        /// <summary>
        /// Remembered so that ChangeLanguage redraws the unit labels in the last chosen unit; it is
        /// false, meaning metric, until set.
        /// </summary>
        private bool isImperial;

        public void ChangeLanguage()
        {
            titleText.text = LanguageManager.Instance.GetTextValue("STRING_HeightMenu_Title");
            confirmButtonText.text = LanguageManager.Instance.GetTextValue("STRING_HeightMenu_Confirm");
            defaultHeightButtonText.text = LanguageManager.Instance.GetTextValue("STRING_HeightMenu_Default");
            SetUnitTexts();
        }

        public void SetToMetricUnit()
        {
            isImperial = false;
            SetUnitTexts();
        }

        public void SetToImperialUnit()
        {
            isImperial = true;
            SetUnitTexts();
        }

        public void SetDigit1(int digit)
        {
            // The integer is written as is, so a remainder shows without a leading zero, for
            // example 5 rather than 05.
            digit1Text.text = digit.ToString();
        }

        public void SetDigit2(int digit)
        {
            digit2Text.text = digit.ToString();
        }

        public void SetDigit1UpActive(bool active)
        {
            // Disabling leaves a digit button visible in its disabled state, while the back button
            // below is hidden outright instead.
            digit1UpButton.SetBtnEnable(active);
        }

        public void SetDigit1DownActive(bool active)
        {
            digit1DownButton.SetBtnEnable(active);
        }

        public void SetDigit2UpActive(bool active)
        {
            digit2UpButton.SetBtnEnable(active);
        }

        public void SetDigit2DownActive(bool active)
        {
            digit2DownButton.SetBtnEnable(active);
        }

        public void SetBackButtonActive(bool active)
        {
            backButton.gameObject.SetActive(active);
        }

        private void SetUnitTexts()
        {
            // Both labels follow the flag together: feet with inches, or meters with centimeters.
            digit1UnitText.text = LanguageManager.Instance.GetTextValue(isImperial ? "STRING_HeightMenu_Unit_Feet" : "STRING_HeightMenu_Unit_Meter");
            digit2UnitText.text = LanguageManager.Instance.GetTextValue(isImperial ? "STRING_HeightMenu_Unit_Inch" : "STRING_HeightMenu_Unit_Centimeter");
        }
    }
}
