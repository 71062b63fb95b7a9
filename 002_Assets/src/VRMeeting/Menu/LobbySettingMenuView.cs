using SmartLocalization;
using TMPro;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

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

        [SerializeField]
        private InteractButton languageButton;

        [SerializeField]
        private InteractButton thirdPartyLegalInfoButton;

        [SerializeField]
        private InteractButton backButton;

        [SerializeField]
        private LanguageSelectionMenuController languageSelectionMenu;

        private void Awake()
        {
            LobbySettingMenuController controller = GetComponent<LobbySettingMenuController>();
            languageButton.OnPressedUpEvent.AddListener(languageSelectionMenu.Open);
            thirdPartyLegalInfoButton.OnPressedUpEvent.AddListener(controller.OnThirdPartyLegalInfoBtnClicked);
            backButton.OnPressedUpEvent.AddListener(controller.OnBackBtnClicked);
        }

        public void ChangeLanguage()
        {
            titleText.text = LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_Title");
            languageLabelText.text = LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_Language");
            visualQualityLabelText.text = LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_VisualQuality");
            thirdPartyLegalInfoText.text = LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_ThirdPartyLegalInfo");
        }
    }
}
