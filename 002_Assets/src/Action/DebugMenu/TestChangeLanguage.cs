/*
 * Two buttons switch the localization language and then raise a settings-changed event that
 * carries the new language code.
 */
using UnityEngine;
using SmartLocalization;
using VRMeeting.Events.NORVATEC;
using CommonComponent;
using VRMeeting;

public class TestChangeLanguage : MonoBehaviour
{
    private void OnGUI()
    {
        if (GUI.Button(new Rect(10, 10, 150, 40), "English"))
        {
            var newlang = "en-US" ;
            // The language manager already holds the new language when the event is raised,
            // because the change comes first.
            LanguageManager.Instance.ChangeLanguage(newlang);
            EventBus.TriggerEvent(new NORVATECSettingsChangedEvent(SettingsItemId.Language, newlang));
        }

        if (GUI.Button(new Rect(10, 50, 150, 40), "繁體中文"))
        {
            var newlang = "zh-TW";
            LanguageManager.Instance.ChangeLanguage(newlang);
            EventBus.TriggerEvent(new NORVATECSettingsChangedEvent(SettingsItemId.Language, newlang));
        }

    }

}
