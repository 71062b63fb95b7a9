/*
 * Shows a localized title and a message. SetMessage takes a LanguageManager key, not the display
 * text, and looks the text up at call time.
 */
using TMPro;
using UnityEngine;
using VRMeeting;

namespace VRMeeting.Menu
{
    public class MessageMenuView : MenuView
    {
        [SerializeField]
        private TextMeshPro titleText;

        [SerializeField]
        private TextMeshPro messageText;

        public void ChangeLanguage()
        {
            titleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Title");
        }

        public void SetMessage(string localizationKey)
        {
            messageText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(localizationKey);
        }
    } 
}
