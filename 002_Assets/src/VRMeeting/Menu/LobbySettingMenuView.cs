/*
 * Fills the settings menu's four labels from the current language's string table when asked;
 * nothing in this class calls ChangeLanguage itself.
 */
using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The lobby settings menu: language and visual quality rows, third-party legal information, back.
    /// </summary>
    public class LobbySettingMenuView : MenuView
    {
        [SerializeField]
        private TextMeshProUGUI titleText;

        [SerializeField]
        private TextMeshProUGUI languageLabelText;

        [SerializeField]
        private TextMeshProUGUI visualQualityLabelText;

        [SerializeField]
        private TextMeshProUGUI thirdPartyLegalInfoText;

        /// <summary>
        /// Each label is looked up by its key in LanguageManager's current language, so calling
        /// this again after the language changes rewrites all four texts.
        /// </summary>
        public void ChangeLanguage()
        {
            titleText.text = LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_Title");
            languageLabelText.text = LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_Language");
            visualQualityLabelText.text = LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_VisualQuality");
            thirdPartyLegalInfoText.text = LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_ThirdPartyLegalInfo");
        }
    }
}
