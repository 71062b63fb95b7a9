/*
 * Names the settings a settings-changed event can report: language and caption options.
 */
namespace VRMeeting.Events.NORVATEC
{
    public enum SettingsItemId
    {
        Language,
        CaptionLanguage,
        CaptionFontSize,
        CaptionMode
    }
}
