/*
 * Callback contract that engines use to report results, plus a recognizer that adds push-style
 * audio input to SuperRecognizer. Its initialize repeats the base provider choice, then calls
 * initAudioStream so the engine can prepare stream input before any write; write and close pass
 * bytes and end of input to the engine.
 */
using Microsoft.CognitiveServices.Speech;
using Microsoft.CognitiveServices.Speech.Audio;
using Microsoft.CognitiveServices.Speech.Translation;
using System.Collections.Generic;

namespace BRARIBEX.Speech
{
    public interface IEventHandler
    {
        void onTranscribe(string s);
        void onTranscribePartial(string s);
        void onTranslate(string s);
        /// <summary>
        /// Dictionary overloads carry result fields and translations keyed by locale;
        /// SpeechToSpeechTranslator reads ResultId, Reason, Text, Duration and Offset from the
        /// first.
        /// </summary>
        void onTranslate(Dictionary<string, string> result, Dictionary<string, string> s);
        void onTranslatePartial(string s);
        void onTranslatePartial(Dictionary<string, string> result, Dictionary<string, string> s);
        void onSynthesisCompleted();
        void onSynthesisResult(byte[] result);
        void onError(string s);
    }

    //https://learn.microsoft.com/zh-tw/azure/cognitive-services/speech-service/how-to-recognize-speech?pivots=programming-language-csharp%2Cstt-real-time
    public class StreamingRecognizer : SuperRecognizer
    {
        public override bool initialize(SpeechConfiguration speechConfiguration)
        {
            SpeechConfiguration.SpeechProvider provider = speechConfiguration.getSpeechProvider();
            SpeechConfiguration.SpeechMode mode = speechConfiguration.getSpeechMode();

            UnityLog.Log("STT:StreamingRecognizer provider : " + provider.ToString());
            UnityLog.Log("STT:StreamingRecognizer mode : " + mode.ToString());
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
                // The log text names SuperRecognizer; on false any earlier engine is kept and
                // isEngineInitialized is unchanged.
                UnityLog.Log("STT:SuperRecognizer Unsupported provider : " + provider.ToString());
                return false;
            }
            speechEngine.init(speechConfiguration);
            // Runs after init so stream setup works on an initialized engine; isEngineInitialized
            // is set only after both return without throwing.
            speechEngine.initAudioStream(speechConfiguration);
            isEngineInitialized = true;
            return true;
        }
        /// <summary>
        /// Needs a successful initialize; each call logs the chunk size, e.g. "write data size
        /// 3200" for a 3200-byte buffer.
        /// </summary>
        public void write(byte[] data) 
        {
            UnityLog.Log("write data size " + data.Length.ToString());
            speechEngine.writeStreamBuffer(data); 
        }
        public void close() 
        {
            UnityLog.Log("close");
            speechEngine.closeStreamBuffer(); 
        }

    }
}
