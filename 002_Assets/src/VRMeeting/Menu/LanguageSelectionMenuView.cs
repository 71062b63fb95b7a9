using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The language selection menu: its title, the language list (LanguageSettings) and back.
    /// </summary>
    public class LanguageSelectionMenuView : MenuView
    {
        [SerializeField]
        private TextMeshProUGUI titleText;

        public void ChangeLanguage()
        {
            titleText.text = LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_Language");
        }
    }
}
