/*
 * Mutable holder for every setting a recognizer or engine needs: mode, provider, languages, voice,
 * audio source, Azure credentials and endpoint, language identification mode, segmentation
 * timeout, phrase list and an optional pull audio stream. Callers fill it through setters and pass
 * it to SuperRecognizer.initialize, which reads provider and mode to choose an engine; engines
 * receive the whole object through init and refreshToken. Nothing is validated: each setter stores
 * the value it gets and each getter returns the stored value.
 */
using System.Collections.Generic;

namespace BRARIBEX.Speech
{
    public class SpeechConfiguration
    {
        /// <summary>
        /// Singular and plural translation language fields are independent; setting one leaves the
        /// other as it was, and SpeechToSpeechTranslator sets only the singular ones.
        /// </summary>
        private string[] transcriptionLanguages;
        private string translationSourceLanguage;
        private string[] translationSourceLanguages;
        private string translationTargetLanguage;
        private string[] translationTargetLanguages;
        private string synthesisLanguage;
        private string synthesisVoiceName;
        private string microphoneSource;
        /// <summary>
        /// Held as text rather than a number and passed on unparsed.
        /// </summary>
        private string segmentationSilenceTimeoutMs;

        /// <summary>
        /// Null until setPhraseList runs; the caller's list instance is stored, so later edits to
        /// it show through.
        /// </summary>
        private List<string> phraseList;

        // for MS Azure
        private string azureSubscriptionKey;
        private string azureServiceRegion;
        private string azureToken;
        private string azureEndPoint;
        private LID azureLidMode;

        //for CaptionPullAudioStream
        private SDKPullAudioStream captionPullAudioStream;

        public enum SpeechMode
        {
            TRANSCRIPTION = 0,
            TRANSLATION = 1,
            SYNTHESIS = 2,
        }

        /// <summary>
        /// StreamingRecognizer and SuperRecognizer build an engine only for the first three values;
        /// with any CLOUD_ value their initialize logs the provider and returns false.
        /// </summary>
        public enum SpeechProvider
        {
            MICROSOFT_AZURE = 0,
            GOOGLE_CLOUD = 1,
            OPENAI_WHISPER = 2,
            CLOUD_MICROSOFT_AZURE = 3,
            CLOUD_SS = 4,
            CLOUD_DEEPQ = 5,
        }
        /// <summary>
        /// Only the three Azure credential fields start as empty strings; every other reference
        /// field stays null until its setter runs.
        /// </summary>
        public SpeechConfiguration()
        {
            azureSubscriptionKey = "";
            azureServiceRegion = "";
            azureToken = "";
        }

        /// <summary>
        /// When never set these hold the zero members, TRANSCRIPTION and MICROSOFT_AZURE, so a
        /// recognizer given a fresh configuration builds the Azure engine.
        /// </summary>
        SpeechMode mMode;
        SpeechProvider mProvider;

        public void setSpeechMode(SpeechMode mode) { mMode = mode; }
        public void setSpeechProvider(SpeechProvider provider) { mProvider = provider; }
        public SpeechMode getSpeechMode() { return mMode; }
        public SpeechProvider getSpeechProvider() { return mProvider; }
        /// <summary>
        /// Arrays are stored by reference, not copied, so changes the caller makes afterwards are
        /// visible here.
        /// </summary>
        public void setTranscriptionLanguages(string[] languages) { transcriptionLanguages = languages; }
        public void setTranslationSourceLanguages(string[] languages) { translationSourceLanguages = languages; }
        public void setTranslationSourceLanguage(string language) { translationSourceLanguage = language; }
        public void setTranslationTargetLanguages(string[] languages) { translationTargetLanguages = languages; }
        public void setTranslationTargetLanguage(string language) { translationTargetLanguage = language; }
        public void setSynthesisLanguage(string language) { synthesisLanguage = language; }
        public void setSynthesisVoiceName(string voiceName) { synthesisVoiceName = voiceName; }
        public void setPhraseList(List<string> list) { phraseList = list; }
        public void setAzureSubscriptionKey(string subscriptionKey) { azureSubscriptionKey = subscriptionKey; }
        public void setAzureServiceRegion(string serviceRegion) { azureServiceRegion = serviceRegion; }
        public void setAzureToken(string serviceToken) { azureToken = serviceToken; }
        /// <summary>
        /// SpeechToSpeechTranslator composes this from the service region, so the endpoint host
        /// follows the region value.
        /// </summary>
        public void setEndPoint(string endpoint) { azureEndPoint = endpoint; }
        public void setMicrophoneSource(string source) { microphoneSource = source; }
        public void setAzureLidMode(LID lidmode) { azureLidMode = lidmode; }
        public void setSegmentationSilenceTimeoutMs(string timeoutMs) { segmentationSilenceTimeoutMs = timeoutMs; }

        public string[] getTranscriptionLanguages() { return transcriptionLanguages; }
        public string getTranslationSourceLanguage() { return translationSourceLanguage; }
        public string[] getTranslationSourceLanguages() { return translationSourceLanguages; }
        public string[] getTranslationTargetLanguages() { return translationTargetLanguages; }
        public string getTranslationTargetLanguage() { return translationTargetLanguage; }
        public string getSynthesisLanguage() { return synthesisLanguage; }
        public string getSynthesisVoiceName() { return synthesisVoiceName; }
        public List<string> getPhraseList() { return phraseList; }
        public string getAzureSubscriptionKey() { return azureSubscriptionKey; }
        public string getAzureServiceRegion() { return azureServiceRegion; }

        public void setCaptionPullAudioStream(SDKPullAudioStream captionPullAudio) { captionPullAudioStream = captionPullAudio; }
        public SDKPullAudioStream getCaptionPullAudioStream() { return captionPullAudioStream; }
        public string getAzureToken() { return azureToken; }
        public string getEndPoint() { return azureEndPoint; }
        public string getMicrophoneSource() { return microphoneSource; }
        public LID getAzureLidMode() { return azureLidMode; }
        public string getSegmentationSilenceTimeoutMs() { return segmentationSilenceTimeoutMs; }
    }

}
