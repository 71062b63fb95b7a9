/*
 * Wraps the Azure Speech SDK behind the SpeechEngine calls for three modes: continuous
 * transcription, continuous translation and text-to-speech synthesis. init reads a
 * SpeechConfiguration and builds either a SpeechConfig or a SpeechTranslationConfig, choosing
 * region-based or endpoint-based setup by language identification mode. initAudioStream can switch
 * input from the SDK's default audio input to a push stream fed by writeStreamBuffer. start
 * creates the recognizer or synthesizer for the mode stored at init and subscribes the private
 * handlers, which turn SDK events into calls on mEventHandler. stop unsubscribes and disposes what
 * start created, so the expected order is init, optional initAudioStream, start or startOneshot,
 * stop, deInit.
 */
using Microsoft.CognitiveServices.Speech;
using Microsoft.CognitiveServices.Speech.Audio;
using Microsoft.CognitiveServices.Speech.PronunciationAssessment;
using Microsoft.CognitiveServices.Speech.Transcription;
using Microsoft.CognitiveServices.Speech.Translation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using UnityEngine;

namespace BRARIBEX.Speech
{
    class AzureCognitiveEngine : SpeechEngine
    {
        /// <summary>
        /// Set only when init picks LID_AT_START or LID_CONTINUOUS; the recognizer constructors in
        /// startTranscription and startTranslation pass it whenever lidMode is not LID_DISABLE.
        /// </summary>
        private AutoDetectSourceLanguageConfig mAutoDetectSourceLanguageConfig;
        /// <summary>
        /// Shared by transcription and synthesis; translation uses mSpeechTranslationConfig
        /// instead, so exactly one of the two is built by a given init call.
        /// </summary>
        private SpeechConfig mSpeechServiceConfig;
        private SpeechRecognizer mSpeechRecognizer;
        private SpeechTranslationConfig mSpeechTranslationConfig;
        private TranslationRecognizer mTranslationRecognizer;
        private SpeechSynthesizer mSpeechSynthesizer;
        /// <summary>
        /// Phrases copied from the configuration at init and attached to the recognizer as a phrase
        /// list grammar before recognition starts; null or empty means no grammar is added.
        /// </summary>
        private List<string> mPhraseList;
        /// <summary>
        /// Kept from init so that start and stop can dispatch on the same speech mode without being
        /// passed the configuration again.
        /// </summary>
        private SpeechConfiguration mUserSpeechConfiguration;
        private LID lidMode;
        /// <summary>
        /// Opened in startSynthesis to pre-connect the synthesizer and closed in stopSynthesis
        /// after the synthesizer is disposed.
        /// </summary>
        private Connection mConnection;
        private static string TAG = "STT:";

        /// <summary>
        /// True only after initAudioStream created a push stream; start then builds recognizers on
        /// mAudioConfig instead of the SDK's default audio input.
        /// </summary>
        private bool mIsStreaming;
        /// <summary>
        /// Set by startOneshot and cleared by the first final recognition event, which also calls
        /// stop, so one-shot mode delivers one final result and ends the session.
        /// </summary>
        private bool mIsOneshot;
        /// <summary>
        /// Push stream written by writeStreamBuffer and closed by closeStreamBuffer; it stays null
        /// unless initAudioStream saw the "pushStream" source, so those two calls need
        /// initAudioStream first.
        /// </summary>
        private PushAudioInputStream mAudioInputStream;
        private PullAudioInputStream mAudioPullInputStream;
        private AudioConfig mAudioConfig;
        public AudioSource audioSource;

        private AudioConfig audioInput = null;
        private PushAudioInputStream pushStream = null;

        /// <summary>
        /// Starts with continuous language identification and no streaming input; init replaces
        /// lidMode, and only initAudioStream can turn streaming on.
        /// </summary>
        internal AzureCognitiveEngine()
        {
            lidMode = LID.LID_CONTINUOUS;
            mIsStreaming = false;
        }

        /// <summary>
        /// Builds the SDK configuration for the selected speech mode. The speech mode picks the
        /// config type and lidMode picks how it is created: LID_DISABLE and LID_AT_START use
        /// subscription key plus region, while LID_CONTINUOUS uses the endpoint URI and sets the
        /// language identification mode property to "Continuous". If the mode matches none of the
        /// three branches, no config is built, yet the phrase list and configuration are still
        /// stored.
        /// </summary>
        public override void init(SpeechConfiguration speechConfiguration)
        {
            string subscriptionKey = speechConfiguration.getAzureSubscriptionKey();
            string serviceRegion = speechConfiguration.getAzureServiceRegion();
            string token = speechConfiguration.getAzureToken();
            string endPoint = speechConfiguration.getEndPoint();
            lidMode = speechConfiguration.getAzureLidMode();
            // Kept as a string because SetProperty takes string values; it is applied only in the
            // translation branches and only when non-empty, otherwise the SDK default applies.
            string segmentationSilenceTimeoutMs = speechConfiguration.getSegmentationSilenceTimeoutMs();
            if (speechConfiguration.getSpeechMode() == SpeechConfiguration.SpeechMode.TRANSCRIPTION)
            {
                switch (lidMode)
                {
                    case LID.LID_DISABLE:
                        {
                            UnityLog.Log("TRANSCRIPTION LID_DISABLE");
                            // With identification off, one fixed recognition language is used, and
                            // it is read from the translation source language setting even though
                            // this is the transcription branch.
                            mSpeechServiceConfig = SpeechConfig.FromSubscription(subscriptionKey, serviceRegion);
                            mSpeechServiceConfig.SpeechRecognitionLanguage = speechConfiguration.getTranslationSourceLanguage();
                            break;
                        }
                    case LID.LID_AT_START:
                        {
                            UnityLog.Log("TRANSCRIPTION LID_AT_START");
                            mSpeechServiceConfig = SpeechConfig.FromSubscription(subscriptionKey, serviceRegion);
                            // The candidate languages are only given to the recognizer at
                            // construction time in startTranscription; detection happens once at
                            // the start of the audio.
                            mAutoDetectSourceLanguageConfig = AutoDetectSourceLanguageConfig.FromLanguages(speechConfiguration.getTranscriptionLanguages());
                            break;
                        }
                    case LID.LID_CONTINUOUS:
                        {
                            UnityLog.Log("TRANSCRIPTION LID_CONTINUOUS");
                            // The Uri constructor throws on a null or malformed endpoint string,
                            // so LID_CONTINUOUS needs a valid endpoint in the configuration before
                            // init is called.
                            var uriEndPoint = new Uri(endPoint);
                            mSpeechServiceConfig = SpeechConfig.FromEndpoint(uriEndPoint, subscriptionKey);
                            mSpeechServiceConfig.SetProperty(PropertyId.SpeechServiceConnection_LanguageIdMode, "Continuous");
                            mAutoDetectSourceLanguageConfig = AutoDetectSourceLanguageConfig.FromLanguages(speechConfiguration.getTranscriptionLanguages());
                            break;
                        }
                }
                // Detailed output makes results carry extra fields beyond the plain text; the
                // handlers here read Text and, for transcription, the auto-detected language.
                mSpeechServiceConfig.OutputFormat = OutputFormat.Detailed;
            }
            else if (speechConfiguration.getSpeechMode() == SpeechConfiguration.SpeechMode.TRANSLATION)
            {
                switch (lidMode)
                {
                    case LID.LID_DISABLE:
                        {
                            UnityLog.Log("TRANSLATION LID_DISABLE");
                            mSpeechTranslationConfig = SpeechTranslationConfig.FromSubscription(subscriptionKey, serviceRegion);
                            mSpeechTranslationConfig.SpeechRecognitionLanguage = speechConfiguration.getTranslationSourceLanguage();
                            // Only a single target language is added in this branch, while both
                            // auto-detect branches loop over the full target language list.
                            mSpeechTranslationConfig.AddTargetLanguage(speechConfiguration.getTranslationTargetLanguage());
                            if (!string.IsNullOrEmpty(segmentationSilenceTimeoutMs))
                            {
                                UnityLog.Log("init set Speech_SegmentationSilenceTimeoutMs to " + segmentationSilenceTimeoutMs + " ms");
                                mSpeechTranslationConfig.SetProperty(PropertyId.Speech_SegmentationSilenceTimeoutMs, segmentationSilenceTimeoutMs);
                            }

                            break;
                        }
                    case LID.LID_AT_START:
                        {
                            mSpeechTranslationConfig = SpeechTranslationConfig.FromSubscription(subscriptionKey, serviceRegion);
                            mAutoDetectSourceLanguageConfig = AutoDetectSourceLanguageConfig.FromLanguages(speechConfiguration.getTranscriptionLanguages());
                            foreach (String targetLang in speechConfiguration.getTranslationTargetLanguages())
                            {
                                mSpeechTranslationConfig.AddTargetLanguage(targetLang);
                            }
                            if (!string.IsNullOrEmpty(segmentationSilenceTimeoutMs))
                            {
                                UnityLog.Log("init set Speech_SegmentationSilenceTimeoutMs to " + segmentationSilenceTimeoutMs + " ms");
                                mSpeechTranslationConfig.SetProperty(PropertyId.Speech_SegmentationSilenceTimeoutMs, segmentationSilenceTimeoutMs);
                            }

                            break;
                        }
                    case LID.LID_CONTINUOUS:
                        {
                            UnityLog.Log("TRANSLATION LID_CONTINUOUS");
                            var uri_endpoint = new Uri(endPoint);
                            // An empty subscription key switches to token authentication: the
                            // token from the configuration is set here, and refreshToken can later
                            // replace it on a running recognizer.
                            if (string.IsNullOrEmpty(subscriptionKey))
                            {
                                mSpeechTranslationConfig = SpeechTranslationConfig.FromEndpoint(uri_endpoint);
                                mSpeechTranslationConfig.AuthorizationToken = token;
                            }
                            else
                            {
                                mSpeechTranslationConfig = SpeechTranslationConfig.FromEndpoint(uri_endpoint, subscriptionKey);
                            }
                            foreach (String targetLang in speechConfiguration.getTranslationTargetLanguages())
                            {
                                mSpeechTranslationConfig.AddTargetLanguage(targetLang);
                            }
                            mSpeechTranslationConfig.SetProperty(PropertyId.SpeechServiceConnection_LanguageIdMode, "Continuous");
                            // Continuous translation detects among the translation source
                            // languages, whereas continuous transcription uses the transcription
                            // languages list.
                            mAutoDetectSourceLanguageConfig = AutoDetectSourceLanguageConfig.FromLanguages(speechConfiguration.getTranslationSourceLanguages());
                            if (!string.IsNullOrEmpty(segmentationSilenceTimeoutMs))
                            {
                                UnityLog.Log("init set Speech_SegmentationSilenceTimeoutMs to " + segmentationSilenceTimeoutMs + " ms");
                                mSpeechTranslationConfig.SetProperty(PropertyId.Speech_SegmentationSilenceTimeoutMs, segmentationSilenceTimeoutMs);
                            }
                            break;
                        }
                }
            }
            else if (speechConfiguration.getSpeechMode() == SpeechConfiguration.SpeechMode.SYNTHESIS)
            {
                // Synthesis always uses key plus region, whatever lidMode holds; the voice name
                // chooses the speaking voice for every later makeSpeechAsync call.
                mSpeechServiceConfig = SpeechConfig.FromSubscription(subscriptionKey, serviceRegion);
                UnityLog.Log("SYNTHESIS SpeechSynthesisVoiceName " + speechConfiguration.getSynthesisVoiceName());
                mSpeechServiceConfig.SpeechSynthesisVoiceName = speechConfiguration.getSynthesisVoiceName();
            }

            mPhraseList = speechConfiguration.getPhraseList();
            mUserSpeechConfiguration = speechConfiguration;
        }

        /// <summary>
        /// Drops the configuration references so a later init starts from fresh objects.
        /// Recognizers, the synthesizer and the audio stream are left alone here; stop is the call
        /// that disposes them.
        /// </summary>
        public override void deInit()
        {
            // NOTE: To avoid crashes, we should never call any Unity function in destructor/Dispose/etc.
            UnityLog.Log("AzureCognitiveEngine: deInit without dispose.");
            if (mAutoDetectSourceLanguageConfig != null)
            {
                mAutoDetectSourceLanguageConfig = null;
            }
            if (mSpeechServiceConfig != null)
            {
                mSpeechServiceConfig = null;
            }
            if (mSpeechTranslationConfig != null)
            {
                mSpeechTranslationConfig = null;
            }
        }

        /// <summary>
        /// Dispatches on the mode stored by init, not on any new configuration; each start path is
        /// async void, so this returns before the SDK session is running and callers cannot observe
        /// startup exceptions.
        /// </summary>
        public override void start()
        {
            UnityLog.Log("Start " + mUserSpeechConfiguration.getSpeechMode());
            if (mUserSpeechConfiguration.getSpeechMode() == SpeechConfiguration.SpeechMode.TRANSCRIPTION)
            {
                startTranscription();
            }
            else if (mUserSpeechConfiguration.getSpeechMode() == SpeechConfiguration.SpeechMode.TRANSLATION)
            {
                startTranslation();
            }
            else if (mUserSpeechConfiguration.getSpeechMode() == SpeechConfiguration.SpeechMode.SYNTHESIS)
            {
                startSynthesis();
            }
            else
            {
                UnityLog.Log("Unsupported mode : " + mUserSpeechConfiguration.getSpeechMode());
            }
        }

        /// <summary>
        /// The flag must be set before start so that the first Recognized event of the new session
        /// sees it and stops recognition.
        /// </summary>
        public override void startOneshot()
        {
            mIsOneshot = true;
            start();
        }

        /// <summary>
        /// Creates the recognizer, wires its events and starts continuous recognition. The four
        /// constructor choices come from two flags: streaming picks mAudioConfig versus the default
        /// input, and lidMode picks whether the auto-detect config is passed. For example, a push
        /// stream with LID_AT_START gives new SpeechRecognizer(config, autoDetect, mAudioConfig).
        /// </summary>
        private async void startTranscription()
        {
            if (mIsStreaming)
            {
                if (lidMode == LID.LID_DISABLE)
                {
                    mSpeechRecognizer = new SpeechRecognizer(mSpeechServiceConfig, mAudioConfig);
                }
                else
                {
                    mSpeechRecognizer = new SpeechRecognizer(mSpeechServiceConfig, mAutoDetectSourceLanguageConfig, mAudioConfig);
                }
            }
            else
            {
                if (lidMode == LID.LID_DISABLE)
                {
                    mSpeechRecognizer = new SpeechRecognizer(mSpeechServiceConfig);
                }
                else
                {
                    mSpeechRecognizer = new SpeechRecognizer(mSpeechServiceConfig, mAutoDetectSourceLanguageConfig);
                }
            }
            // The grammar must be attached before StartContinuousRecognitionAsync so recognition
            // is biased toward these phrases from the first utterance.
            if (mPhraseList != null && mPhraseList.Count > 0)
            {
                PhraseListGrammar phraseListGrammarContent = PhraseListGrammar.FromRecognizer(mSpeechRecognizer);
                foreach (string phrase in mPhraseList)
                {
                    UnityLog.Log("mPhraseList add " + phrase);
                    phraseListGrammarContent.AddPhrase(phrase);
                }
            }

            // Handlers are subscribed before recognition starts so that no early hypothesis or
            // session event is missed; stopTranscription removes the same seven handlers.
            mSpeechRecognizer.Recognizing += RecognizingTranscriptionHandler;
            mSpeechRecognizer.Recognized += RecognizedTranscriptionHandler;
            mSpeechRecognizer.SpeechStartDetected += SpeechStartDetectedHandler;
            mSpeechRecognizer.SpeechEndDetected += SpeechEndDetectedHandler;
            mSpeechRecognizer.Canceled += CanceledTranscriptionHandler;
            mSpeechRecognizer.SessionStarted += SessionStartedHandler;
            mSpeechRecognizer.SessionStopped += SessionStoppedHandler;

            if (mSpeechRecognizer != null)
            {
                UnityLog.Log("Starting Speech Recognizer.");
                // ConfigureAwait(false) lets the continuation resume on a thread-pool thread
                // rather than Unity's main thread, so the following log line may run off the main
                // thread, as SDK event handlers also do.
                await mSpeechRecognizer.StartContinuousRecognitionAsync().ConfigureAwait(false);
                UnityLog.Log("Speech Recognizer is now running.");
            }
        }

        /// <summary>
        /// Mirrors startTranscription with a TranslationRecognizer and the translation config; it
        /// subscribes no speech start or end handlers, and stopTranslation removes exactly the five
        /// added here.
        /// </summary>
        private async void startTranslation()
        {
            UnityLog.LogWarning("startTranslation");
            if (mIsStreaming)
            {
                if (lidMode == LID.LID_DISABLE)
                {
                    mTranslationRecognizer = new TranslationRecognizer(mSpeechTranslationConfig, mAudioConfig);
                }
                else
                {
                    mTranslationRecognizer = new TranslationRecognizer(mSpeechTranslationConfig, mAutoDetectSourceLanguageConfig, mAudioConfig);
                }
            }
            else
            {
                if (lidMode == LID.LID_DISABLE)
                {
                    mTranslationRecognizer = new TranslationRecognizer(mSpeechTranslationConfig);
                }
                else
                {
                    mTranslationRecognizer = new TranslationRecognizer(mSpeechTranslationConfig, mAutoDetectSourceLanguageConfig);
                }
            }

            if (mPhraseList != null && mPhraseList.Count > 0)
            {
                PhraseListGrammar phraseListGrammarContent = PhraseListGrammar.FromRecognizer(mTranslationRecognizer);
                foreach (string phrase in mPhraseList)
                {
                    UnityLog.Log("mPhraseList add " + phrase);
                    phraseListGrammarContent.AddPhrase(phrase);
                }
            }
            if (mTranslationRecognizer != null)
            {
                mTranslationRecognizer.Recognizing += RecognizingTranslationHandler;
                mTranslationRecognizer.Recognized += RecognizedTranslationHandler;
                mTranslationRecognizer.Canceled += CanceledTranslationHandler;
                mTranslationRecognizer.SessionStarted += SessionStartedHandler;
                mTranslationRecognizer.SessionStopped += SessionStoppedHandler;
                await mTranslationRecognizer.StartContinuousRecognitionAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Prepares a synthesizer that returns audio to the caller instead of playing it: the null
        /// audio config means the SDK plays nothing itself, and raw 16 kHz 16-bit mono PCM means
        /// makeSpeechAsync receives bare samples without a file header.
        /// </summary>
        private void startSynthesis ()
        {
            mSpeechServiceConfig.SetSpeechSynthesisOutputFormat(SpeechSynthesisOutputFormat.Raw16Khz16BitMonoPcm);
            mSpeechSynthesizer = new SpeechSynthesizer(mSpeechServiceConfig, null);
            mSpeechSynthesizer.SynthesisStarted += (s, e) =>
            {
                UnityLog.Log("Synthesis session started");
            };

            mSpeechSynthesizer.SynthesisCompleted += (s, e) =>
            {
                // Latencies come from the result properties as strings in milliseconds and are
                // only logged; the completion itself is forwarded to mEventHandler.
                UnityLog.Log($"first byte latency: {e.Result.Properties.GetProperty(PropertyId.SpeechServiceResponse_SynthesisFirstByteLatencyMs)} ms");
                UnityLog.Log($"finish latency: {e.Result.Properties.GetProperty(PropertyId.SpeechServiceResponse_SynthesisFinishLatencyMs)} ms");
                mEventHandler.onSynthesisCompleted();
            };

            mSpeechSynthesizer.SynthesisCanceled += (s, e) =>
            {
                UnityLog.LogWarning("Synthesis session canceled");
                var cancellation = SpeechSynthesisCancellationDetails.FromResult(e.Result);
                string text = cancellation.ToString();
                UnityLog.LogWarning($"Error synthesizing. Result ID: {e.Result.ResultId}. Error detail: \n{text}\nDid you update the subscription info?");
            };

            // Opening the connection ahead of the first makeSpeechAsync call lets the synthesizer
            // connect to the service early instead of on the first request.
            mConnection = Connection.FromSpeechSynthesizer(mSpeechSynthesizer);
            mConnection.Open(forContinuousRecognition: true);
            mConnection.Connected += (s, e) =>
            {
                UnityLog.Log("Synthesis Connection established.");
            };

            mConnection.Disconnected += (s, e) =>
            {
                UnityLog.Log("Synthesis Disconnected.");
            };
        }
        
        /// <summary>
        /// Synthesizes text and hands the whole PCM clip to mEventHandler in one array. Despite the
        /// name it blocks: .Result waits for StartSpeakingTextAsync, and ReadData waits for each
        /// chunk. It requires start in synthesis mode first, since mSpeechSynthesizer is created
        /// there.
        /// </summary>
        public override void makeSpeechAsync(string text)
        {
            var stream = AudioDataStream.FromResult(mSpeechSynthesizer.StartSpeakingTextAsync(text).Result);
            using (var ms = new MemoryStream())
            {
                // At 16 kHz, 16-bit mono (32000 bytes per second) a full buffer holds 0.5 s of
                // audio; for example 2.1 s of speech is 67200 bytes, read in at least five chunks
                // before ReadData returns 0.
                byte[] buffer = new byte[16000];
                int start = 0;
                while (true)
                {
                    uint count = stream.ReadData(buffer);
                    UnityLog.Log(string.Format("makeSpeechAsync {0} bytes received. convert {1}", count, Convert.ToInt32(count)));
                    // A zero count means the stream has no more data, which ends the loop; every
                    // earlier chunk is appended so the array covers the whole utterance.
                    if (count == 0)
                    {
                        break;
                    }
                    // start stays 0 because each read fills the buffer from its beginning; only
                    // the first count bytes of that read are valid.
                    ms.Write(buffer, start, Convert.ToInt32(count));
                }
                if (mEventHandler != null)
                {
                    mEventHandler.onSynthesisResult(ms.ToArray());
                }
            }
            UnityLog.Log("makeSpeechAsync bytes done.");
        }

        /// <summary>
        /// Logs a synthesis result by reason: completed audio, a cancellation with its details, or
        /// any other reason by name.
        /// </summary>
        private void checkSynthesisResult(SpeechSynthesisResult result)
        {
            UnityLog.Log("checkSynthesisResult");
            if (result.Reason == ResultReason.SynthesizingAudioCompleted)
            {
                UnityLog.Log("Synthesis succeeded");
            }
            else if (result.Reason == ResultReason.Canceled)
            {
                var cancellation = SpeechSynthesisCancellationDetails.FromResult(result);
                string text = cancellation.ToString();
                UnityLog.Log($"Error synthesizing. Error detail: \n{text}\nDid you update the subscription info?");
            }
            else
            {
                UnityLog.Log(result.Reason.ToString());
            }
        }

        /// <summary>
        /// Dispatches on the mode stored by init, like start; unsupported modes do nothing here and
        /// are not logged.
        /// </summary>
        public override void stop()
        {
            var mode = mUserSpeechConfiguration.getSpeechMode();
            UnityLog.LogWarning("Stop " + mode);
            if (mode == SpeechConfiguration.SpeechMode.TRANSCRIPTION)
            {
                stopTranscription();
            }
            else if (mode == SpeechConfiguration.SpeechMode.TRANSLATION)
            {
                stopTranslation();
            }
            else if (mode == SpeechConfiguration.SpeechMode.SYNTHESIS)
            {
                stopSynthesis();
            }
        }

        /// <summary>
        /// Stops speaking, disposes the synthesizer and closes the pre-opened connection; with no
        /// synthesizer, nothing happens, so repeated stop calls are harmless.
        /// </summary>
        private async void stopSynthesis()
        {
            UnityLog.Log("stopSynthesis");
            if (mSpeechSynthesizer != null)
            {
                await mSpeechSynthesizer.StopSpeakingAsync().ConfigureAwait(false);
                mSpeechSynthesizer.Dispose();
                mSpeechSynthesizer = null;
                mConnection.Close();
            }
        }

        private async void stopTranslation()
        {
            UnityLog.Log("stopTranslation");
            // The field is cleared before the await so a second stop, for example one from the
            // one-shot handler and one from the caller, finds null and returns, and refreshToken
            // stops touching a recognizer that is shutting down.
            var tmpRecognizer = mTranslationRecognizer;
            if (tmpRecognizer != null)
            {
                mTranslationRecognizer = null;
                await tmpRecognizer.StopContinuousRecognitionAsync().ConfigureAwait(false);

                // Handlers are removed only after recognition has stopped, so final Recognized or
                // Canceled events raised during shutdown are still delivered; Dispose comes last
                // because the events must be detached first.
                tmpRecognizer.Recognizing -= RecognizingTranslationHandler;
                tmpRecognizer.Recognized -= RecognizedTranslationHandler;
                tmpRecognizer.Canceled -= CanceledTranslationHandler;
                tmpRecognizer.SessionStarted -= SessionStartedHandler;
                tmpRecognizer.SessionStopped -= SessionStoppedHandler;
                tmpRecognizer.Dispose();
            }
        }

        private async void stopTranscription()
        {
            UnityLog.Log("stopTranscription");
            // Same sequence as stopTranslation: clear the field first, await the stop, detach all
            // seven handlers added in startTranscription, then dispose.
            var tmpRecognizer = mSpeechRecognizer;
            if (tmpRecognizer != null)
            {
                mSpeechRecognizer = null;
                await tmpRecognizer.StopContinuousRecognitionAsync().ConfigureAwait(false);

                tmpRecognizer.Recognizing -= RecognizingTranscriptionHandler;
                tmpRecognizer.Recognized -= RecognizedTranscriptionHandler;
                tmpRecognizer.SpeechStartDetected -= SpeechStartDetectedHandler;
                tmpRecognizer.SpeechEndDetected -= SpeechEndDetectedHandler;
                tmpRecognizer.Canceled -= CanceledTranscriptionHandler;
                tmpRecognizer.SessionStarted -= SessionStartedHandler;
                tmpRecognizer.SessionStopped -= SessionStoppedHandler;
                tmpRecognizer.Dispose();
            }
        }

        /// <summary>
        /// Must run before start to take effect, because start reads mIsStreaming and mAudioConfig
        /// when it builds the recognizer. The comparison is exact and case-sensitive, so only
        /// "pushStream" creates the push stream; any other source leaves mIsStreaming unchanged.
        /// </summary>
        public override void initAudioStream(SpeechConfiguration speechConfiguration)
        {
            UnityLog.Log("initAudioStream");
            if (string.Equals(speechConfiguration.getMicrophoneSource(), "pushStream"))
            {
                UnityLog.LogWarning("initAudioStream microphone source " + speechConfiguration.getMicrophoneSource());
                // CreatePushStream with no format uses the SDK default of 16 kHz, 16-bit, mono
                // PCM, so bytes given to writeStreamBuffer must be in that format.
                mAudioInputStream = Microsoft.CognitiveServices.Speech.Audio.AudioInputStream.CreatePushStream();
                mAudioConfig = Microsoft.CognitiveServices.Speech.Audio.AudioConfig.FromStreamInput(mAudioInputStream);
                mIsStreaming = true;
            }
            else
            {
                UnityLog.LogWarning("initAudioStream microphone source " + speechConfiguration.getMicrophoneSource());
            }
        }

        public override void writeStreamBuffer(byte[] data)
        {
            // Bytes go straight to the push stream that the running recognizer reads; with no
            // prior initAudioStream for "pushStream", mAudioInputStream is null and this throws.
            mAudioInputStream.Write(data);
        }

        public override void closeStreamBuffer()
        {
            // Closing the push stream tells the recognizer the audio has ended; the recognizer
            // then cancels with EndOfStream, which the translation cancel handler forwards to
            // mEventHandler.onError.
            mAudioInputStream.Close();
        }

        /// <summary>
        /// Replaces the authorization token on the live recognizer or synthesizer for the mode in
        /// the given configuration; when none is running the new token is dropped, and the stored
        /// config keeps the token it got at init.
        /// </summary>
        public override void refreshToken(SpeechConfiguration speechConfiguration)
        {
            if (speechConfiguration.getSpeechMode() == SpeechConfiguration.SpeechMode.TRANSCRIPTION)
            {
                if (mSpeechRecognizer != null)
                {
                    mSpeechRecognizer.AuthorizationToken = speechConfiguration.getAzureToken();
                }
            }
            else if (speechConfiguration.getSpeechMode() == SpeechConfiguration.SpeechMode.TRANSLATION)
            {
                if (mTranslationRecognizer != null)
                {
                    mTranslationRecognizer.AuthorizationToken = speechConfiguration.getAzureToken();
                }
            }
            else if (speechConfiguration.getSpeechMode() == SpeechConfiguration.SpeechMode.SYNTHESIS)
            {
                if (mSpeechSynthesizer != null)
                {
                    mSpeechSynthesizer.AuthorizationToken = speechConfiguration.getAzureToken();
                }
            }
        }

        /// <summary>
        /// Flattens the result metadata into strings for the event handler. Duration is a TimeSpan
        /// string such as "00:00:01.5000000", while Offset is in 100-nanosecond ticks, so 15000000
        /// means 1.5 s into the audio.
        /// </summary>
        private Dictionary<string, string> collectRecoginitionResult(TranslationRecognitionEventArgs e)
        {
            return new Dictionary<string, string>
                {
                    { "ResultId", e.Result.ResultId.ToString() },
                    { "Reason", e.Result.Reason.ToString() },
                    { "Text", e.Result.Text.ToString() },
                    { "Duration", e.Result.Duration.ToString() },
                    { "Offset", e.Result.OffsetInTicks.ToString() },
                };
        }

        /// <summary>
        /// Forwards partial translations. The map holds each target language code with its
        /// translation, plus the detected source language with the recognized text; for source
        /// "en-US" saying "hello" into "fr" it is {"fr": "bonjour", "en-US": "hello"}.
        /// </summary>
        private void RecognizingTranslationHandler(object s, TranslationRecognitionEventArgs e)
        {
            var sourceLanguage = e.Result.Properties.GetProperty(PropertyId.SpeechServiceConnection_AutoDetectSourceLanguageResult);

            var recognitionResult = collectRecoginitionResult(e);
            UnityLog.Log($"AzureCognitiveEngine: RECOGNIZING in '{sourceLanguage}': Text={e.Result.Text}");
            if (!string.IsNullOrEmpty(e.Result.Text))
            {
                Dictionary<string, string> textTranslations = new Dictionary<string, string>();

                foreach (var element in e.Result.Translations)
                {
                    UnityLog.Log($"AzureCognitiveEngine: TRANSLATING into '{element.Key}': {element.Value}");
                    textTranslations.Add(element.Key, element.Value);
                }
                // Dictionary.Add throws if this key repeats, so a detected source code equal to
                // one of the target codes would stop the partial from being delivered.
                textTranslations.Add(sourceLanguage, e.Result.Text);
                
                mEventHandler?.onTranslatePartial(recognitionResult, textTranslations);
            }
            else
            {
                // An empty partial still reaches the handler, with an empty map, so the receiver
                // hears about every hypothesis event, including ones without text.
                Dictionary<string, string> textTranslations = new Dictionary<string, string>();
                UnityLog.Log($"AzureCognitiveEngine: TRANSLATING into empty");
                mEventHandler?.onTranslatePartial(recognitionResult, textTranslations);
            }
        }

        /// <summary>
        /// Forwards final translations in the same map shape as the partial handler. Only
        /// TranslatedSpeech reaches onTranslate; recognized but untranslated speech and NoMatch
        /// results are just logged.
        /// </summary>
        private void RecognizedTranslationHandler(object s, TranslationRecognitionEventArgs e)
        {
            var sourceLanguage = e.Result.Properties.GetProperty(PropertyId.SpeechServiceConnection_AutoDetectSourceLanguageResult);
            var recognitionResult = collectRecoginitionResult(e);
            // In one-shot mode the session is stopped on the first final event; stop returns at
            // its first await, so this event's result is still processed and delivered below.
            if (mIsOneshot)
            {
                mIsOneshot = false;
                stop();
            }

            if (e.Result.Reason == ResultReason.TranslatedSpeech)
            {
                UnityLog.Log($"AzureCognitiveEngine: RECOGNIZED in '{sourceLanguage}': Text={e.Result.Text}");
                if (!string.IsNullOrEmpty(e.Result.Text))
                {
                    Dictionary<string, string> textTranslations = new Dictionary<string, string>();

                    foreach (var element in e.Result.Translations)
                    {
                        UnityLog.Log($"AzureCognitiveEngine: TRANSLATED into '{element.Key}': {element.Value}");
                        textTranslations.Add(element.Key, element.Value);
                    }
                    textTranslations.Add(sourceLanguage, e.Result.Text);
                    mEventHandler?.onTranslate(recognitionResult, textTranslations);
                }
                else
                {
                    UnityLog.Log($"AzureCognitiveEngine: TRANSLATED into empty");
                    Dictionary<string, string> textTranslations = new Dictionary<string, string>();
                    mEventHandler?.onTranslate(recognitionResult, textTranslations);
                }

            }
            else if (e.Result.Reason == ResultReason.RecognizedSpeech)
            {
                UnityLog.Log($"AzureCognitiveEngine: RECOGNIZED in '{sourceLanguage}': Text={e.Result.Text}");
                UnityLog.Log($"AzureCognitiveEngine: Speech not translated.");
            }
            else if (e.Result.Reason == ResultReason.NoMatch)
            {
                UnityLog.Log($"NOMATCH: Speech could not be recognized.");
            }
        }
        
        /// <summary>
        /// Turns Error and EndOfStream cancellations into AzureErrorRSP objects serialized as JSON
        /// for mEventHandler.onError; any other reason is only logged. EndOfStream, which follows
        /// closeStreamBuffer, carries empty details. The try block keeps exceptions from
        /// serialization or the handler from leaving this SDK event callback.
        /// </summary>
        private void CanceledTranslationHandler(object s, TranslationRecognitionCanceledEventArgs e)
        {
            try
            {
                UnityLog.LogWarning($"CANCELED: Reason={e.Reason}");
                if (e.Reason == CancellationReason.Error)
                {
                    UnityLog.LogWarning($"CANCELED: ErrorCode={e.ErrorCode}");
                    UnityLog.LogWarning($"CANCELED: ErrorDetails={e.ErrorDetails}");
                    var errorRSP = new AzureErrorRSP
                    {
                        Reason = e.Reason,
                        Code = e.ErrorCode,
                        ErrorDetails = e.ErrorDetails
                    };
                    string serializedErrorRSP = JsonConvert.SerializeObject(errorRSP);
                    mEventHandler.onError(serializedErrorRSP);
                }
                else if (e.Reason == CancellationReason.EndOfStream)
                {
                    var errorRSP = new AzureErrorRSP
                    {
                        Reason = e.Reason,
                        Code = e.ErrorCode,
                        ErrorDetails = ""
                    };
                    string serializedErrorRSP = JsonConvert.SerializeObject(errorRSP);
                    mEventHandler.onError(serializedErrorRSP);
                }
            }
            catch (Exception exception)
            {
                UnityLog.LogError($"CanceledTranslationHandler - exception: {exception}");
            }
        }

        /// <summary>
		/// Called when a new session is started with the speech service.
		/// </summary>
		/// <param name="s">The event sender object.</param>
		/// <param name="e">Session event object.</param>
		private void SessionStartedHandler(System.Object s, SessionEventArgs e)
        {
            // Shared by the transcription and translation recognizers; it only logs the session
            // id.
            UnityLog.LogWarning("Session started. ID=" + e.SessionId + ".");
        }

        /// <summary>
        /// Called when a new session is stopped from the speech service.
        /// </summary>
        /// <param name="s">The event sender object.</param>
        /// <param name="e">Session event object.</param>
        private void SessionStoppedHandler(System.Object s, SessionEventArgs e)
        {
            UnityLog.LogWarning("Session stopped. ID=" + e.SessionId + ".");
        }

        /// <summary>
        /// Only RecognizingSpeech hypotheses are forwarded, as plain text without language or
        /// timing.
        /// </summary>
        private void RecognizingTranscriptionHandler(System.Object s, SpeechRecognitionEventArgs e)
        {
            if (e.Result.Reason == ResultReason.RecognizingSpeech)
            {
                UnityLog.Log("HYPOTHESIS: Text=" + e.Result.Text);
                mEventHandler.onTranscribePartial(e.Result.Text);
            }
        }

        private void RecognizedTranscriptionHandler(System.Object s, SpeechRecognitionEventArgs e)
        {
            // As in the translation handler, one-shot mode stops the session on the first final
            // event while this event's result is still handled.
            if (mIsOneshot)
            {
                mIsOneshot = false;
                stop();
            }
            if (e.Result.Reason == ResultReason.RecognizedSpeech)
            {
                SpeechRecognitionResult result = e.Result;
                UnityLog.Log("Final result received: " + e.Result.Text);
                // The detected language is only logged; onTranscribe receives the text alone.
                UnityLog.Log("Language detected : " + AutoDetectSourceLanguageResult.FromResult(result).Language);
                mEventHandler.onTranscribe(e.Result.Text);
            }
            else if (e.Result.Reason == ResultReason.NoMatch)
            {
                UnityLog.Log($"NOMATCH: Speech could not be recognized.");
            }
        }

        private void SpeechStartDetectedHandler(System.Object s, RecognitionEventArgs e)
        {
            // Offset is in 100-nanosecond ticks from the start of the audio, so 10000000 marks one
            // second.
            UnityLog.Log($"SpeechStartDetected received: offset: {e.Offset}.");
        }

        private void SpeechEndDetectedHandler(object s, RecognitionEventArgs e)
        {
            UnityLog.Log($"SpeechEndDetected received: offset: {e.Offset}.");
            UnityLog.Log($"Speech end detected.");
        }


        /// <summary>
        /// Unlike the translation cancel handler, nothing is sent to mEventHandler here;
        /// cancellations, including end of stream, are only logged, with extra detail for errors.
        /// </summary>
        private void CanceledTranscriptionHandler(object s, SpeechRecognitionCanceledEventArgs e)
        {
            UnityLog.LogWarning($"CANCELED: Reason={e.Reason}");

            if (e.Reason == CancellationReason.Error)
            {
                UnityLog.LogWarning($"CANCELED: ErrorCode={e.ErrorCode}");
                UnityLog.LogWarning($"CANCELED: ErrorDetails={e.ErrorDetails}");
                UnityLog.LogWarning($"CANCELED: Did you update the subscription info?");
            }
        }
    }
}
