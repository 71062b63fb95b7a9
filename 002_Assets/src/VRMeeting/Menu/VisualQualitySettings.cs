using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The visual quality row of the settings: shows the chosen quality level in the current language.
    /// </summary>
    public class VisualQualitySettings : MonoBehaviour
    {
        private static readonly string[] QualityLevelKeys =
        {
            "STRING_SettingsMenu_VisualQuality_Low",
            "STRING_SettingsMenu_VisualQuality_Medium",
            "STRING_SettingsMenu_VisualQuality_High"
        };

        [SerializeField]
        private TextMeshProUGUI visualQualityText;

        [SerializeField]
        private int qualityLevel = 1;

        private void OnEnable()
        {
            SetVisualQualityText();
        }

        public void SetVisualQualityText()
        {
            visualQualityText.text = LanguageManager.Instance.GetTextValue(QualityLevelKeys[qualityLevel]);
        }
    }
}
