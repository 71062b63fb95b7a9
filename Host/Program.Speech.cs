// Joins 003_bin (speech and captions) to the start: its caption-hub setting points at the in-process hub stand-in on loopback,
// and the speech token the hub issues after sign-in becomes the speech-to-speech translator's key.
using BRARIBEX.Speech;

namespace Host
{
    public static partial class Program
    {
        static partial void JoinSpeech()
        {
            CaptionAIManagerWrapper.serverUrl = BackendUrl + "/caption-hub";
            CaptionAIManager.azureTokenListener = (token, region) =>
            {
                SpeechToSpeechTranslator.azureSubscriptionKey = token;
                SpeechToSpeechTranslator.azureServiceRegion = region;
            };
        }
    }
}
