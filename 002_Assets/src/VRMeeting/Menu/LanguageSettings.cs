/*
 * Wires each language button to the code at the same index. A press loads that language, marks its
 * button pressed and passes the code to LanguageSelectedCallback. SetInitLanguage marks the button
 * of the culture that is already loaded.
 */
using System;
using SmartLocalization;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The language list: one button per language code; choosing one loads that language and reports it.
    /// </summary>
    public class LanguageSettings : MonoBehaviour
    {
        [SerializeField]
        private string[] languageCodes = new string[0];

        [SerializeField]
        private InteractButton[] languageButtons = new InteractButton[0];

        public Action<string> LanguageSelectedCallback { get; set; }

        private void Awake()
        {
            // Codes and buttons are paired by index, so languageCodes needs an entry for each
            // button.
            for (int i = 0; i < languageButtons.Length; i++)
            {
                // Copied to a local variable so that each listener captures its own code rather
                // than the shared loop index.
                string languageCode = languageCodes[i];
                languageButtons[i].OnPressedUpEvent.AddListener(() => OnLanguageButtonClicked(languageCode));
            }
        }

        public void SetInitLanguage()
        {
            ShowSelected(LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
        }

        public void OnLanguageButtonClicked(string languageCode)
        {
            Debug.Log("[LanguageSettings][OnLanguageButtonClicked] " + languageCode);
            LanguageManager.Instance.ChangeLanguage(languageCode);
            ShowSelected(languageCode);
            LanguageSelectedCallback?.Invoke(languageCode);
        }

        private void ShowSelected(string languageCode)
        {
            for (int i = 0; i < languageButtons.Length; i++)
            {
                // Buttons whose code matches look pressed and the rest go back to Normal; disabled
                // buttons keep their state either way.
                languageButtons[i].ForceBtnStateToPressed(languageCodes[i] == languageCode);
            }
        }
    }
}
