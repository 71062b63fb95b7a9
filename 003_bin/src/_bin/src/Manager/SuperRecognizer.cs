/*
 * Wraps one SpeechEngine chosen by provider and forwards lifecycle calls to it. The expected order
 * is initialize, SetEventListener, then Start, Stop, StartOneshot, MakeSpeech or refreshToken, and
 * finally deInitialize. Only SetEventListener and deInitialize check the engine; the other
 * forwarding methods dereference speechEngine directly and throw NullReferenceException before a
 * successful initialize or after deInitialize.
 */
using Microsoft.CognitiveServices.Speech;
using Microsoft.CognitiveServices.Speech.Audio;
using System;
using Microsoft.CognitiveServices.Speech.Translation;

//https://learn.microsoft.com/zh-tw/azure/cognitive-services/speech-service/how-to-recognize-speech?pivots=programming-language-csharp%2Cstt-real-time
namespace BRARIBEX.Speech
{
    public class SuperRecognizer
    {
        private static String TAG = "STT:SuperRecognizer";
        /// <summary>
        /// GetVersion returns this fixed string, which SpeechToSpeechTranslator logs while
        /// initializing.
        /// </summary>
        private String SDKVersion = "1.0";

        protected SpeechEngine speechEngine;

        private TranslationRecognizer recognizer;

        private String message;
        /// <summary>
        /// Set true only after the engine's init returns; SetEventListener requires it.
        /// </summary>
        protected bool isEngineInitialized = false;

        public SuperRecognizer()
        {
        }

        public String GetVersion()
        {
            return (SDKVersion);
        }

        /// <summary>
        /// Virtual; StreamingRecognizer overrides it to add audio stream setup. Provider values
        /// other than MICROSOFT_AZURE, GOOGLE_CLOUD and OPENAI_WHISPER return false without
        /// replacing the current engine.
        /// </summary>
        public virtual bool initialize(SpeechConfiguration speechConfiguration)
        {
            SpeechConfiguration.SpeechProvider provider = speechConfiguration.getSpeechProvider();
            SpeechConfiguration.SpeechMode mode = speechConfiguration.getSpeechMode();
            
            UnityLog.Log("STT:SuperRecognizer provider : " + provider.ToString());
            UnityLog.Log("STT:SuperRecognizer mode : " + mode.ToString());
            if (provider == SpeechConfiguration.SpeechProvider.MICROSOFT_AZURE)
            {
				speechEngine = new AzureCognitiveEngine();
            }
            else if (provider == SpeechConfiguration.SpeechProvider.GOOGLE_CLOUD)
            {
                speechEngine = new GoogleSpeechEngine();
            }
            else if (provider == SpeechConfiguration.SpeechProvider.OPENAI_WHISPER)
            {
                speechEngine = new OpenAIWhisperEngine();
            }
            else
            {
                UnityLog.Log("STT:SuperRecognizer Unsupported provider : " + provider.ToString());
                return false;
            }
            speechEngine.init(speechConfiguration);
            isEngineInitialized = true;
            return true;
        }

        /// <summary>
        /// A second call finds speechEngine null and only clears the flag.
        /// </summary>
        public void deInitialize()
        {
            UnityLog.Log("STT:SuperRecognizer Deinitializing...");
            if (speechEngine != null)
            {
                speechEngine.deInit();
                speechEngine = null;
            }
            isEngineInitialized = false;
        }

        public void Start()
        {
            UnityLog.Log("STT:SuperRecognizer Session start by user.");
            speechEngine.start();
        }

        public void Stop()
        {
            UnityLog.Log("STT:SuperRecognizer Session stopped by user.");
            speechEngine.stop();
        }

        public void StartOneshot()
        {
            UnityLog.Log("STT:SuperRecognizer Starting oneshot...");
            speechEngine.startOneshot();
        }

        /// <summary>
        /// Setting event listener
        /// </summary>
        public void SetEventListener(IEventHandler handler)
        {
            // Attaching before initialize only logs a failure; the handler is not kept, so it has
            // to be set again after initialize.
            if(isEngineInitialized && speechEngine != null)
            {
                speechEngine.setEventHandler(handler);
                UnityLog.Log("STT:SuperRecognizer Setting event listener: ");
            }
            else
            {
                UnityLog.Log("STT:SuperRecognizer Setting event listener failed ");
            }
        }

        /// <summary>
        /// Send streaming text for TTS.
        /// </summary>
        /// <param name="text">Streaming text from other host.</param>
        public void MakeSpeech(string text)
        {
            UnityLog.Log("STT:SuperRecognizer Making speech with parameter: " + text);
            speechEngine.makeSpeechAsync(text);
        }

        /// <summary>
        /// Hands the whole configuration to the engine; the base engine method does nothing, so
        /// only engines that override it react.
        /// </summary>
        public void refreshToken(SpeechConfiguration speechConfiguration)
        {
            speechEngine.refreshToken(speechConfiguration);
        }
    }
}
