/*
 * Sets the document selection menu's title to its localized string, which is read only when
 * ChangeLanguage runs, not kept in sync with language changes.
 */
using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The document selection menu's title.
    /// </summary>
    public class DocSelectMenuView : MenuView
    {
        [SerializeField]
        private TextMeshProUGUI titleText;

        public void ChangeLanguage()
        {
            titleText.text = LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_ThirdPartyLegalInfo");
        }
    }
}
