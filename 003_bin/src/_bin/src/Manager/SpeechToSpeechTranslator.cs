/*
 * Speech-to-speech translation built from two StreamingRecognizer instances on the Azure provider:
 * one in TRANSLATION mode receives audio from writeAudioData, the other in SYNTHESIS mode speaks
 * text. When a final translation arrives, the text for the target locale goes to the synthesizer,
 * and each dictionary result, final or partial, is wrapped in a Caption for the text listener;
 * synthesized bytes go to the audio listener. Recognizers, configurations, listeners and the
 * started flag are static, so all instances share them and each init replaces what an earlier one
 * built. Callers set locales and timeout, then call init, startTranslation, writeAudioData,
 * stopTranslation and deInit.
 */
using Microsoft.CognitiveServices.Speech;
using System.Collections.Generic;

namespace BRARIBEX.Speech
{
    public class SpeechToSpeechTranslator
    {
        private string TAG = "SpeechToSpeechTranslator";
        /// <summary>
        /// Defaults read during init; the setters have to run before init for their values to reach
        /// the recognizers' configurations.
        /// </summary>
        private string sourceSTTLocale = "zh-TW";
        private string targetSTTLocale = "en";
        private string targetTTSLocale = "en-US";
        private string targetTTSVoiceName = "en-US-AvaNeural";
        /// <summary>
        /// Copied unparsed into the configuration at init; changing it after init does not reach a
        /// recognizer already built.
        /// </summary>
        private string segmentationSilenceTimeoutMs = "";
        private static StreamingRecognizer streamingRecognizer = null;
        private static StreamingRecognizer speechSynthesizer = null;
        private static SpeechConfiguration speechConfiguration = null;
        private static SpeechConfiguration TTSspeechConfiguration = null;
        private static bool isSTSStarted = false;

        /// <summary>The speech service's key and region; the start fills them with the token the caption hub issues after sign-in.</summary>
        public static string azureSubscriptionKey = "<AZURE_SUBSCRIPTION_KEY>";
        public static string azureServiceRegion = "eastasia";

        /// <summary>
        /// Receives callbacks from both recognizers and routes them to the owning translator; the
        /// plain string overloads, the completion callback and the error callback ignore their
        /// input.
        /// </summary>
        private class speechEventHandler : IEventHandler
        {
            private SpeechToSpeechTranslator speechToSpeech;
            private string TAG = "SpeechToSpeechTranslator: speechEventHandler";

            public speechEventHandler(SpeechToSpeechTranslator stst)
            {
                speechToSpeech = stst;
            }

            public void onTranscribe(string s)
            {
            }

            public void onTranscribePartial(string s)
            {
            }

            public void onTranslate(string s)
            {
            }

            /// <summary>
            /// Final result: if the target locale appears among the translations its text is spoken
            /// first, then the caption is sent. With targetSTTLocale "en" and s holding "en" →
            /// "Hello", "Hello" goes to the synthesizer; if s has no "en" entry nothing is spoken
            /// but the caption is still sent.
            /// </summary>
            public void onTranslate(Dictionary<string, string> result, Dictionary<string, string> s)
            {
                if (speechToSpeech?.targetSTTLocale != null)
                {
                    if (s.ContainsKey(speechToSpeech.targetSTTLocale))
                    {
                        speechToSpeech.voiceSynthesis(s[speechToSpeech.targetSTTLocale]);
                    }
                }

                // The result dictionary must hold ResultId, Reason, Text, Duration and Offset; the
                // indexer throws KeyNotFoundException for any missing key and no caption is sent.
                Caption caption = new Caption
                {
                    uid = "test",
                    userName = "test",
                    clientTs = "test",
                    isCompleted = true,
                    resultId = result["ResultId"],
                    resultReason = result["Reason"],
                    text = result["Text"],
                    duration = result["Duration"],
                    offset = result["Offset"],
                    translation = s
                };

                speechToSpeech?.onTextEvent(caption);
            }

            public void onTranslatePartial(string s)
            {

            }

            /// <summary>
            /// Partial results only produce a caption with isCompleted false; nothing is spoken
            /// until the final result arrives.
            /// </summary>
            public void onTranslatePartial(Dictionary<string, string> result, Dictionary<string, string> s)
            {
                Caption caption = new Caption
                {
                    uid = "test",
                    userName = "test",
                    clientTs = "test",
                    isCompleted = false,
                    resultId = result["ResultId"],
                    resultReason = result["Reason"],
                    text = result["Text"],
                    duration = result["Duration"],
                    offset = result["Offset"],
                    translation = s
                };

                speechToSpeech?.onTextEvent(caption);
            }

            /// <summary>
            /// Synthesized audio from the TTS recognizer goes straight to the audio listener.
            /// </summary>
            public void onSynthesisResult(byte[] result)
            {
                speechToSpeech.onAudioEvent(result);
            }

            public void onSynthesisCompleted()
            {
            }

            public void onError(string s)
            {

            }

        }

        public delegate void textEventListener(Caption caption); // define delegate
        public delegate void audioEventListener(byte[] audioData); // define delegate

        private static textEventListener textEvent; // define delegate instance
        private static audioEventListener audioEvent; // define delegate instance
        /// <summary>
        /// Stores the listeners, then builds the translation recognizer and the synthesizer; both
        /// read the current locales, voice name, timeout, key and region at this moment. Always
        /// returns 0.
        /// </summary>
        public int init(string userId, string userName, textEventListener textListener, audioEventListener audioListener)
        {
            textEvent = textListener;
            audioEvent = audioListener;

            //STT initialize
            speechConfiguration = new SpeechConfiguration();
            UnityLog.Log(TAG + ": init STT_initialize");
            STT_initialize();

            //TTS
            TTSspeechConfiguration = new SpeechConfiguration();
            TTS_initialize();

            return 0;
        }

        /// <summary>
        /// Has to be called before init, since only STT_initialize copies the value into the
        /// configuration.
        /// </summary>
        public void setSegmentationSilenceTimeoutMs(string timeoutMs)
        {
            segmentationSilenceTimeoutMs = timeoutMs;
            UnityLog.Log(TAG + ": setSegmentationSilenceTimeoutMs segmentationSilenceTimeoutMs " + segmentationSilenceTimeoutMs);
        }

        public void setTranslationSourceLocale(string locale)
        {
            sourceSTTLocale = locale;
            UnityLog.Log(TAG + ": setTranslationSourceLocale locale " + sourceSTTLocale);
        }

        /// <summary>
        /// The locale is read twice: at init to configure translation, and at each final result to
        /// pick the text to speak, so calling this after init changes what is looked up but not
        /// what the recognizer translates into; the voice name only takes effect before init.
        /// </summary>
        public void setTranslationTargetLocale(string locale, string voiceName)
        {
            targetSTTLocale = locale;
            targetTTSVoiceName = voiceName;
            UnityLog.Log(TAG + ": setTranslationTargetLocale locale " + targetSTTLocale + " VoiceName " + targetTTSVoiceName);
        }

        /// <summary>
        /// Audio is dropped without a log before startTranslation, after stopTranslation or after
        /// deInit; a null buffer is logged and dropped.
        /// </summary>
        public void writeAudioData(byte[] data)
        {
            if (data == null)
            {
                UnityLog.LogError(TAG + ": writeAudioData: input data is null");
                return;
            }
            if ((streamingRecognizer != null) && (isSTSStarted))
            {
                streamingRecognizer.write(data);
                return;
            }
        }

        /// <summary>
        /// The started flag stops the translation recognizer from being started twice; the
        /// synthesizer is started on every call, whether or not translation started.
        /// </summary>
        public void startTranslation()
        {
            if ((streamingRecognizer != null) && (!isSTSStarted))
            {
                UnityLog.Log(TAG + ": streamingRecognizer Session start by user.");
                isSTSStarted = true;
                streamingRecognizer.Start();
            }
            else
            {
                UnityLog.Log(TAG + ": streamingRecognizer Session start failed.");
            }

            if (speechSynthesizer != null)
            {
                UnityLog.Log(TAG + ": speechSynthesizer Session start by user.");
                speechSynthesizer.Start();
            }
            else
            {
                UnityLog.Log(TAG + ": speechSynthesizer Session start failed.");
            }
        }

        /// <summary>
        /// The flag is cleared only when the recognizer was running, so a stop before any start
        /// logs a failure and changes nothing.
        /// </summary>
        public void stopTranslation()
        {
            if ((streamingRecognizer != null) && (isSTSStarted))
            {
                UnityLog.Log(TAG + ": streamingRecognizer Session stop by user.");
                streamingRecognizer.Stop();
                isSTSStarted = false;
            }
            else
            {
                UnityLog.Log(TAG + ": streamingRecognizer Session stop failed.");
            }

            if (speechSynthesizer != null)
            {
                UnityLog.Log(TAG + ": speechSynthesizer Session stop by user.");
                speechSynthesizer.Stop();
            }
            else
            {
                UnityLog.Log(TAG + ": speechSynthesizer Session stop failed.");
            }
        }

        /// <summary>
        /// Tears down translation before synthesis and clears both configurations; init has to run
        /// again before the translator is used. Always returns 0.
        /// </summary>
        public int deInit()
        {
            UnityLog.Log(TAG + ": deInit");

            STT_deinitialize();
            speechConfiguration = null;

            TTS_deinitialize();
            TTSspeechConfiguration = null;

            return 0;
        }

        /// <summary>
        /// Without a listener the caption is logged as an error and dropped.
        /// </summary>
        private void onTextEvent(Caption caption)
        {
            if (textEvent != null)
            {
                textEvent?.Invoke(caption);
            }
            else
            {
                UnityLog.LogError(TAG + ": textEvent is null");
            }
        }

        private void onAudioEvent(byte[] audioData)
        {
            UnityLog.Log($"{TAG}: audioEvent length {audioData.Length}");
            if (audioEvent != null)
            {
                audioEvent?.Invoke(audioData);
            }
            else
            {
                UnityLog.LogError(TAG + ": audioEvent is null");
            }
        }

        /// <summary>
        /// Requires TTS_initialize to have run; after deInit speechSynthesizer is null.
        /// </summary>
        private void voiceSynthesis(string text)
        {
            speechSynthesizer.MakeSpeech(text);
        }

        /// <summary>
        /// The synthesizer gets only a voice name, not a language, together with SYNTHESIS mode,
        /// the Azure provider, the push stream source and the shared key and region. The listener
        /// is attached after initialize because SetEventListener ignores a recognizer whose engine
        /// is not yet initialized.
        /// </summary>
        private void TTS_initialize()
        {
            speechSynthesizer = new StreamingRecognizer();
            UnityLog.Log(TAG + ": TTS_initialize SDK version " + speechSynthesizer.GetVersion());
            TTSspeechConfiguration.setSynthesisVoiceName(targetTTSVoiceName);
            UnityLog.Log(TAG + ": TTS_initialize targetTTSVoiceName " + targetTTSVoiceName);
            TTSspeechConfiguration.setSpeechMode(SpeechConfiguration.SpeechMode.SYNTHESIS);
            TTSspeechConfiguration.setSpeechProvider(SpeechConfiguration.SpeechProvider.MICROSOFT_AZURE);
            TTSspeechConfiguration.setMicrophoneSource("pushStream");
            TTSspeechConfiguration.setAzureServiceRegion(azureServiceRegion);
            TTSspeechConfiguration.setAzureSubscriptionKey(azureSubscriptionKey);
            speechSynthesizer.initialize(TTSspeechConfiguration);
            speechSynthesizer.SetEventListener(new speechEventHandler(this));

        }

        /// <summary>
        /// Stop runs before deInitialize so the engine halts before it is released.
        /// </summary>
        private void TTS_deinitialize()
        {
            if (speechSynthesizer != null)
            {
                speechSynthesizer.Stop();
                speechSynthesizer.deInitialize();
                speechSynthesizer = null;
            }
        }

        /// <summary>
        /// The translation configuration uses the singular source and target languages, language
        /// identification off and the current segmentation timeout; the endpoint is composed from
        /// the region so the two always match. The listener is attached after initialize for the
        /// same reason as in TTS_initialize.
        /// </summary>
        private void STT_initialize()
        {
            streamingRecognizer = new StreamingRecognizer();

            UnityLog.Log(TAG + ": STT_initialize SDK version " + streamingRecognizer.GetVersion());
            UnityLog.Log(TAG + ": STT_initialize setTranslationSourceLanguage " + sourceSTTLocale);
            speechConfiguration.setTranslationSourceLanguage(sourceSTTLocale);
            UnityLog.Log(TAG + ": STT_initialize setTranslationTargetLanguage " + targetSTTLocale);
            speechConfiguration.setTranslationTargetLanguage(targetSTTLocale);
            speechConfiguration.setSpeechMode(SpeechConfiguration.SpeechMode.TRANSLATION);
            speechConfiguration.setSpeechProvider(SpeechConfiguration.SpeechProvider.MICROSOFT_AZURE);

            speechConfiguration.setMicrophoneSource("pushStream");
            speechConfiguration.setAzureServiceRegion(azureServiceRegion);
            speechConfiguration.setAzureSubscriptionKey(azureSubscriptionKey);

            string endpoint = "wss://" + speechConfiguration.getAzureServiceRegion() + ".stt.speech.microsoft.com/speech/universal/v2";
            speechConfiguration.setEndPoint(endpoint);
            speechConfiguration.setAzureLidMode(LID.LID_DISABLE);
            speechConfiguration.setSegmentationSilenceTimeoutMs(segmentationSilenceTimeoutMs);
            streamingRecognizer.initialize(speechConfiguration);
            streamingRecognizer.SetEventListener(new speechEventHandler(this));
        }

        /// <summary>
        /// Clearing isSTSStarted here lets startTranslation run again after a later init.
        /// </summary>
        private void STT_deinitialize()
        {
            if (streamingRecognizer != null)
            {
                streamingRecognizer.Stop();
                streamingRecognizer.deInitialize();
                streamingRecognizer = null;
                isSTSStarted = false;
            }
        }
    }
}
