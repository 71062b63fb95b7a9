/*
 * Shows a localized title and hint for one grid group. Each setter stores its key and looks up the
 * text right away. While the component is enabled, a language settings change looks up both texts
 * again from the stored keys.
 */
using CommonComponent;
using TMPro;
using UnityEngine;
using VRMeeting.Events.NORVATEC;

namespace VRMeeting.Minimap
{
    public class MinimapGridViewGroupTitle : MonoBehaviour
    {
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private TMP_Text hintText;

        private string titleKey;
        private string hintKey;

        private void OnEnable()
        {
            EventBus.StartListeningEvent<NORVATECSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<NORVATECSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        private void OnLanguageSettingsChanged(NORVATECSettingsChangedEvent theEvent)
        {
            // Changes to any other setting are ignored.
            if (theEvent.settingItemId == SettingsItemId.Language)
                ChangeLanguage();
        }

        private void ChangeLanguage()
        {
            // Keys that were never set are skipped, so a language change before SetTitleKey or
            // SetHintKey leaves that text unchanged.
            if(!string.IsNullOrEmpty(titleKey))
                titleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(titleKey);
            if (!string.IsNullOrEmpty(hintKey))
                hintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(hintKey);
        }

        public void SetTitleKey(string titleKey)
        {
            this.titleKey = titleKey;
            titleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(titleKey);
        }

        public void SetHintKey(string hintKey)
        {
            this.hintKey = hintKey;
            hintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(hintKey);
        }
    }
}
