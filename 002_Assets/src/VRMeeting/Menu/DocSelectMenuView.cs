using SmartLocalization;
using TMPro;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The document selection menu's title and close button.
    /// </summary>
    public class DocSelectMenuView : MenuView
    {
        [SerializeField]
        private TextMeshProUGUI titleText;

        [SerializeField]
        private InteractButton closeButton;

        private void Awake()
        {
            closeButton.OnPressedUpEvent.AddListener(GetComponent<DocSelectMenuController>().OnCloseBtnClicked);
        }

        public void ChangeLanguage()
        {
            titleText.text = LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_ThirdPartyLegalInfo");
        }
    }
}
