/*
 * Carries one setting's change: the item that changed and its new value, held as object, so a
 * receiver must cast it.
 */
namespace VRMeeting.Events.NORVATEC
{
    public class NORVATECSettingsChangedEvent
    {
        public readonly SettingsItemId settingItemId;
        public readonly object newSettingValue;

        public NORVATECSettingsChangedEvent(SettingsItemId settingItemId, object newSettingValue)
        {
            this.settingItemId = settingItemId;
            this.newSettingValue = newSettingValue;
        }
    }
}
