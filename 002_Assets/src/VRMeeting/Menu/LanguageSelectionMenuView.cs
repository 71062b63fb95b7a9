using SmartLocalization;
using TMPro;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The language selection menu: its title, the language list (LanguageSettings) and back.
    /// </summary>
    public class LanguageSelectionMenuView : MenuView
    {
        [SerializeField]
        private TextMeshProUGUI titleText;

        [SerializeField]
        private InteractButton backButton;

        private void Awake()
        {
            LanguageSelectionMenuController controller = GetComponent<LanguageSelectionMenuController>();
            backButton.OnPressedUpEvent.AddListener(() => controller.Close());
        }

        public void ChangeLanguage()
        {
            titleText.text = LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_Language");
        }
    }
}
