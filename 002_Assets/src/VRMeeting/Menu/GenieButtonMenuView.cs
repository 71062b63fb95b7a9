/*
 * Shows a tablet button's hint as localized text: setting HintKey stores the key and looks up its
 * text immediately.
 */
using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// A tablet button's hint: the text of its localization key.
    /// </summary>
    public class GenieButtonMenuView : MenuView
    {
        [SerializeField]
        private TextMeshPro hintText;

        [SerializeField]
        private string hintKey = string.Empty;

        public string HintKey
        {
            get
            {
                return hintKey;
            }
            set
            {
                hintKey = value;
                // In this class the hint text is written only here, so a serialized key shows no
                // text until HintKey is set.
                hintText.text = LanguageManager.Instance.GetTextValue(hintKey);
            }
        }
    }
}
