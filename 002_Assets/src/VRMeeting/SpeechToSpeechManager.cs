using BRARIBEX.Speech;

namespace VRMeeting
{
    /// <summary>
    /// Speech-to-speech translation of the local user's voice (003's SpeechToSpeechTranslator, whose key the start fills
    /// from the caption hub's speech token): whether it runs, whether the source voice is muted meanwhile, its target
    /// language following the caption language.
    /// </summary>
    public class SpeechToSpeechManager
    {
        private readonly SpeechToSpeechTranslator translator;
        private readonly bool isMuteSource;
        private bool isStart;

        public SpeechToSpeechManager(SpeechToSpeechTranslator translator, bool isMuteSource)
        {
            this.translator = translator;
            this.isMuteSource = isMuteSource;
        }

        public bool IsStart() => isStart;

        public bool IsMuteSource() => isMuteSource;

        public void StopTranslation()
        {
            translator.stopTranslation();
            isStart = false;
        }

        public void ChangeSelfCaptionLanguageCode()
        {
            translator.setTranslationTargetLocale(CaptionUtils.ToLocale(CaptionUtils.GetCaptionLanguageCode()), "");
        }
    }
}
